using System;
using System.Threading;
using System.Collections.Generic;
using System.Collections;

namespace SipGsmServiceLib.Other
{
    /// <summary>
    /// Fixed pool of 32 reusable ManualResetEvents; callers must return each one with ReleaseEvent.
    /// </summary>
    public static class EventPool
    {
        const int COUNT = 32;
        static Stack<ManualResetEvent> m_FreeEvents;
        /// <summary>
        /// Signalled while the stack holds at least one event; GetEvent blocks on it when the pool
        /// is empty.
        /// </summary>
        static ManualResetEvent m_internalEvent; //сигнализирует, когда пул пуст

        static EventPool()
        {
            m_FreeEvents = new Stack<ManualResetEvent>(COUNT);
            for (int i = 0; i < COUNT; i++)
            {
                m_FreeEvents.Push(new ManualResetEvent(false));
            }

            //signaled. will block other threads will reset
            m_internalEvent = new ManualResetEvent(true);
        }

        /// <summary>
        /// Gets the event.
        /// </summary>
        public static ManualResetEvent GetEvent(bool state)
        {
            ManualResetEvent retEvent = null;

            while (retEvent == null)
            {
                //wait untill queue have items
                m_internalEvent.WaitOne();

                // Another thread can empty the pool between the wait above and this lock, so the
                // count is checked again under the lock, and an empty pool is waited for again.
                lock (m_FreeEvents)
                {
                    if (m_FreeEvents.Count > 0)
                        retEvent = m_FreeEvents.Pop();

                    //если в очереди не осталось событий - блокируе доступ
                    if (m_FreeEvents.Count < 1)
                    {
                        m_internalEvent.Reset();
                    }
                }
            }

            if (state)
            {
                // Returned events start unsignalled unless the caller asks for a signalled one.
                retEvent.Set();
            }

            return retEvent;
        }

        /// <summary>
        /// Releases the event.
        /// </summary>
        /// <param name="Event">The event.</param>
        public static void ReleaseEvent(ManualResetEvent Event)
        {
            if (Event == null)
            {
                return;
            }

            lock (m_FreeEvents)
            {
                // Reset before pushing so the next taker always starts from a known state.
                Event.Reset();
                m_FreeEvents.Push(Event);

                //если мы первый кто возвращает событие - устанавливаем флаг, т.е. разрещаем доступ
                m_internalEvent.Set();
            }
        }

    }
}
