/*
 * Gives models one place to raise their events: each DispatchEvent overload calls the handler with
 * the model as sender only when a subscriber exists.
 */
using System;

namespace Unlight.Models
{
    public class BaseModel
    {
        public BaseModel()
        {
        }

        protected virtual void DispatchEvent(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void DispatchEvent<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
