/*
 * Groups an enum type, an argument array and a target object together.
 */
using System;

/// <summary>
/// 通知类
/// </summary>
public class Notification
{
    public Enum Type { get; set; }
    public object[] Params { get; set; }
    public object Target { get; set; }
}
