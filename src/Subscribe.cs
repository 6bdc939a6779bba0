/*
 * Marks a method with a subscription key; GetSubscription casts it back, throwing if it is not an
 * Enum.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
public class Subscribe : Attribute
{
    protected object m_Type { get; set; }

    public Subscribe(object type)
    {
        m_Type = type;
    }

    public Enum GetSubscription()
    {
        return (Enum)m_Type;
    }
}
