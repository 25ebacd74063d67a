// Stand-in for the Steamworks wrapper's callback plumbing: Callback<T> (a handler for every
// callback of type T) and CallResult<T> (a handler for the result of one asynchronous call).
// Results and callbacks are queued by the API calls here and handed out by SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public sealed class Callback<T> : IDisposable
    {
        public delegate void DispatchDelegate(T param);

        private DispatchDelegate _func;

        private Callback(DispatchDelegate func)
        {
            _func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            CallbackQueue.Register(callback, callback.Deliver);
            return callback;
        }

        public void Dispose()
        {
            CallbackQueue.Unregister(this);
        }

        private void Deliver(object payload, ulong handle)
        {
            if (payload is T value && _func != null)
            {
                _func(value);
            }
        }
    }

    public sealed class CallResult<T> : IDisposable
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate _func;
        private ulong _handle;

        private CallResult(APIDispatchDelegate func)
        {
            _func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            CallResult<T> callResult = new CallResult<T>(func);
            CallbackQueue.Register(callResult, callResult.Deliver);
            return callResult;
        }

        // Waits for the result of that call; a later Set replaces an earlier, unfinished one.
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                _func = func;
            }
            _handle = hAPICall.m_SteamAPICall;
        }

        public void Dispose()
        {
            CallbackQueue.Unregister(this);
        }

        private void Deliver(object payload, ulong handle)
        {
            if (handle == 0 || handle != _handle || !(payload is T value))
            {
                return;
            }
            _handle = 0;
            if (_func != null)
            {
                _func(value, false);
            }
        }
    }

    // The process's queue of finished calls and callbacks, and the registered handlers.
    internal static class CallbackQueue
    {
        private struct Pending
        {
            public ulong Handle;
            public object Payload;
        }

        private static readonly List<KeyValuePair<object, Action<object, ulong>>> _handlers = new List<KeyValuePair<object, Action<object, ulong>>>();
        private static List<Pending> _queue = new List<Pending>();
        private static ulong _lastHandle;

        public static void Register(object owner, Action<object, ulong> deliver)
        {
            _handlers.Add(new KeyValuePair<object, Action<object, ulong>>(owner, deliver));
        }

        public static void Unregister(object owner)
        {
            _handlers.RemoveAll(h => h.Key == owner);
        }

        public static SteamAPICall_t NewCall()
        {
            _lastHandle++;
            return new SteamAPICall_t(_lastHandle);
        }

        // handle 0: a callback only; otherwise also the result of that call.
        public static void Enqueue(ulong handle, object payload)
        {
            _queue.Add(new Pending { Handle = handle, Payload = payload });
        }

        // Hands out what was queued before this call; what the handlers queue waits for the next.
        public static void Dispatch()
        {
            List<Pending> queue = _queue;
            _queue = new List<Pending>();
            foreach (Pending pending in queue)
            {
                foreach (KeyValuePair<object, Action<object, ulong>> handler in _handlers.ToArray())
                {
                    handler.Value(pending.Payload, pending.Handle);
                }
            }
        }

        public static void Clear()
        {
            _handlers.Clear();
            _queue.Clear();
        }
    }
}
