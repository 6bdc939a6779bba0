using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// 通知者：Send 把通知发给所有存活的 Notifier（包括子类），
/// 由它们带有 [Subscribe(类型)] 的方法接收
/// </summary>
public class Notifier
{
    private static readonly List<WeakReference<Notifier>> notifiers = new List<WeakReference<Notifier>>();
    private readonly object _target;

    public Notifier()
        : this(null)
    {
    }

    public Notifier(object target)
    {
        _target = target;
        lock (notifiers)
        {
            notifiers.Add(new WeakReference<Notifier>(this));
        }
    }

    // 注销，之后不再接收通知
    public void Destory()
    {
        lock (notifiers)
        {
            notifiers.RemoveAll(r => { Notifier n; return !r.TryGetTarget(out n) || n == this; });
        }
    }

    // 发送通知
    public void Send(NotifierSendType type)
    {
        var note = new Notification { Type = type, Target = _target };
        var receivers = new List<Notifier>();
        lock (notifiers)
        {
            notifiers.RemoveAll(r => { Notifier n; return !r.TryGetTarget(out n); });
            foreach (var r in notifiers)
            {
                Notifier n;
                if (r.TryGetTarget(out n)) receivers.Add(n);
            }
        }
        foreach (Notifier receiver in receivers)
        {
            receiver.receive(note);
        }
    }

    private void receive(Notification note)
    {
        for (Type t = GetType(); t != null; t = t.BaseType)
        {
            foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                foreach (Subscribe subscribe in method.GetCustomAttributes(typeof(Subscribe), false))
                {
                    if (note.Type.Equals(subscribe.GetSubscription()))
                    {
                        method.Invoke(this, method.GetParameters().Length == 1 ? new object[] { note } : null);
                    }
                }
            }
        }
    }
}
