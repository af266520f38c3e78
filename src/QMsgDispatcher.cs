using System.Collections.Generic;

/// <summary>
/// Marks a class that registers handlers on the global message bus.
/// </summary>
public interface IMsgReceiver
{
}

/// <summary>
/// Marks a class that sends messages on the global message bus.
/// </summary>
public interface IMsgSender
{
}

/// <summary>
/// The global message bus. A receiver registers a handler for a MsgName, and every send of that
/// name calls the registered handlers in the order they were registered, with the sender's
/// arguments as one object array (positional, boxed).
/// </summary>
public static class QMsgDispatcher
{
    public class VoidDelegate
    {
        public delegate void WithParams(params object[] paramList);
    }

    private class MsgHandler
    {
        public IMsgReceiver receiver;
        public VoidDelegate.WithParams callback;
        public bool removed;
    }

    private static readonly Dictionary<MsgName, List<MsgHandler>> handlerDict = new Dictionary<MsgName, List<MsgHandler>>();

    /// <summary>
    /// The same receiver with the same callback is kept once; a receiver may hold several
    /// callbacks for one name.
    /// </summary>
    public static void RegisterGlobalMsg(this IMsgReceiver self, MsgName msgName, VoidDelegate.WithParams callback)
    {
        List<MsgHandler> handlers;
        if (!handlerDict.TryGetValue(msgName, out handlers))
        {
            handlers = new List<MsgHandler>();
            handlerDict.Add(msgName, handlers);
        }
        for (int i = 0; i < handlers.Count; i++)
        {
            if (handlers[i].receiver == self && handlers[i].callback == callback)
            {
                return;
            }
        }
        handlers.Add(new MsgHandler() { receiver = self, callback = callback });
    }

    /// <summary>
    /// Removes every handler of this receiver for the name. A handler removed while a send is
    /// running is not called by that send any more.
    /// </summary>
    public static void UnRegisterGlobalMsg(this IMsgReceiver self, MsgName msgName)
    {
        List<MsgHandler> handlers;
        if (!handlerDict.TryGetValue(msgName, out handlers))
        {
            return;
        }
        for (int i = handlers.Count - 1; i >= 0; i--)
        {
            if (handlers[i].receiver == self)
            {
                handlers[i].removed = true;
                handlers.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Calls the handlers registered when the send begins; handlers registered during the send wait
    /// for the next one. A receiver that is a destroyed Unity object is dropped instead of called,
    /// so objects that never unregister (e.g. TestMode) leave nothing behind.
    /// </summary>
    public static void SendGlobalMsg(this IMsgSender sender, MsgName msgName, params object[] paramList)
    {
        List<MsgHandler> handlers;
        if (!handlerDict.TryGetValue(msgName, out handlers) || handlers.Count == 0)
        {
            return;
        }
        MsgHandler[] current = handlers.ToArray();
        for (int i = 0; i < current.Length; i++)
        {
            MsgHandler handler = current[i];
            if (handler.removed)
            {
                continue;
            }
            UnityEngine.Object obj = handler.receiver as UnityEngine.Object;
            if (!ReferenceEquals(obj, null) && obj == null)
            {
                handler.removed = true;
                handlers.Remove(handler);
                continue;
            }
            handler.callback(paramList);
        }
    }
}
