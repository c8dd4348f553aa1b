/*
 * Runs callback-driven asynchronous steps as Unity coroutines on one persistent host object, and
 * also keeps named stopwatches. Each public entry point builds an iterator (WaterfallProcess,
 * WaitForCompleteProcess or WaitProcess), wraps it in CorousyncExceptionCatcher with a handler,
 * and starts it on the shared instance through StartCorousync. A step reports that it has finished
 * by invoking the Action it was given, and the iterators check for this once per frame. Every
 * static member reads m_instance, so an instance must have run Awake before any call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Corousync : MonoBehaviour
{
    /// <summary>
    /// Shared host for all coroutines and timers. The first Awake sets it, and it is cleared only
    /// when that same object is destroyed.
    /// </summary>
    static Corousync m_instance;

    /// <summary>
    /// Maps each timer name to the unscaled time, in seconds, at which that timer was started.
    /// </summary>
    private Dictionary<string, float> m_timers = new Dictionary<string, float>();

    #region UNITY METHODS

    /// <summary>
    /// Only the first instance claims the slot and is kept across scene loads. A later instance
    /// stays alive, but the static methods never use it.
    /// </summary>
    public void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    #endregion

    #region TIMER METHODS

    /// <summary>
    /// Starting a name that is already running restarts it. StopTimer removes the entry, so the
    /// recursive call takes the add branch and records the current time.
    /// </summary>
    public static void StartTimer(string timerName)
    {
        if (!m_instance.m_timers.ContainsKey(timerName))
        {
            m_instance.m_timers.Add(timerName, Time.unscaledTime);
        }
        else
        {
            StopTimer(timerName);
            StartTimer(timerName);
        }
    }

    /// <summary>
    /// Returns elapsed unscaled seconds, so a timeScale change does not affect it. For example, a
    /// timer started at 10.0 and read at 12.5 gives 2.5. An unknown name gives 0.
    /// </summary>
    public static float GetTimer(string timerName)
    {
        if (m_instance.m_timers.ContainsKey(timerName))
        {
            return Time.unscaledTime - m_instance.m_timers[timerName];
        }
        return 0f;
    }


    public static void StopTimer(string timerName)
    {
        m_instance.m_timers.Remove(timerName);
    }

    public static bool Contains(string timerName)
    {
        return m_instance.m_timers.ContainsKey(timerName);
    }

    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// Waterfall start
    /// </summary>
    public static Coroutine Waterfall(params Action<Action>[] actions)
    {
        // Without a handler, a caught exception is thrown again from MoveNext, so it surfaces as
        // an ordinary coroutine error.
        return StartCorousync(WaterfallProcess(actions), ex => { throw ex; });
    }

    /// <summary>
    /// Waterfall start
    /// </summary>
    public static Coroutine Waterfall(Action<Exception> exceptionHandler, params Action<Action>[] actions)
    {
        return StartCorousync(WaterfallProcess(actions), ex => { exceptionHandler(ex); });
    }

    /// <summary>
    /// Waterfall process
    /// </summary>
    /// <returns>The process.</returns>
    /// <param name="actions">Actions.</param>
    public static IEnumerator WaterfallProcess(Action<Action>[] actions)
    {
        if (actions == null)
        {
            yield break;
        }

        for (int i = 0; i < actions.Length; i++)
        {
            bool executed = false;
            actions[i](() =>
            {
                executed = true;
            });

            // Steps run strictly in order, and the completion flag is checked once per frame. If a
            // step completes synchronously inside its own call, this loop is skipped and the next
            // step starts in the same frame. A step that never completes leaves the coroutine
            // waiting forever.
            while (executed == false)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Executes all actions and calls callback
    /// </summary>
    public static Coroutine WaitForComplete(Action callback, params Action<Action>[] actions)
    {
        return StartCorousync(WaitForCompleteProcess(callback, actions), ex => { throw ex; });
    }

    /// <summary>
    /// Executes all actions and calls callback
    /// </summary>
    public static Coroutine WaitForComplete(Action callback, Action<Exception> exceptionHandler, params Action<Action>[] actions)
    {
        return StartCorousync(WaitForCompleteProcess(callback, actions), ex => { exceptionHandler(ex); });
    }

    /// <summary>
    /// Process for <see cref="WaitForComplete"/> function
    /// </summary>
    public static IEnumerator WaitForCompleteProcess(Action callback, Action<Action>[] actions)
    {
        if (actions == null)
        {
            yield break;
        }

        // All steps start in the same frame, and each completion call lowers the counter. With
        // three actions it goes 3, 2, 1, 0, and then the callback runs. An empty array gives 0, so
        // the callback runs at once. A null array ends without calling it.
        int actionsCounter = actions.Length;

        for (int i = 0; i < actions.Length; i++)
        {
            actions[i](() =>
            {
                actionsCounter--;
            });
        }

        while (actionsCounter > 0)
        {
            yield return null;
        }

        if (callback != null)
        {
            callback();
        }
    }


    /// <summary>
    /// Waiting some delay & calls callback
    /// </summary>
    public static Coroutine Wait(float delay, Action callback)
    {
        return StartCorousync(WaitProcess(delay, null, callback), ex => { throw ex; });
    }

    /// <summary>
    /// Waiting some delay & calls callback
    /// </summary>
    public static Coroutine Wait(float delay, Action<Exception> exceptionHandler, Action callback)
    {
        return StartCorousync(WaitProcess(delay, null, callback), ex => { exceptionHandler(ex); });
    }

    /// <summary>
    /// Waiting some delay & calls callback with timer update
    /// </summary>
    public static Coroutine Wait(float delay, Action<Exception> exceptionHandler, Action<float> timerHandler, Action callback)
    {
        return StartCorousync(WaitProcess(delay, timerHandler, callback), ex => { exceptionHandler(ex); });
    }

    /// <summary>
    /// Process for <see cref="Wait"/> function
    /// </summary>
    public static IEnumerator WaitProcess(float delay, Action<float> timerHandler, Action callback)
    {
        // Uses scaled Time.time, unlike the timers, so a timeScale of zero holds the wait.
        float startTime = Time.time;

        // timerHandler gets the elapsed seconds every frame, then once more after the loop, when
        // the value is at least delay. With a delay of 0 or less, the loop is skipped, the handler
        // gets 0, and the callback runs in the first step.
        while (startTime + delay > Time.time)
        {
            if (timerHandler != null)
            {
                timerHandler(Time.time - startTime);
            }

            yield return null;
        }

        if (timerHandler != null)
        {
            timerHandler(Time.time - startTime);
        }

        if (callback != null)
        {
            callback();
        }
    }

    #endregion

    #region UTILS METHODS

    /// <summary>
    /// Starts coroutine wrapped in exception catcher
    /// </summary>
    public static Coroutine StartCorousync(IEnumerator coroutine, Action<Exception> exceptionHandler)
    {
        // Every coroutine runs on the shared instance, so destroying that object stops all of
        // them.
        return m_instance.StartCoroutine(new CorousyncExceptionCatcher(coroutine, exceptionHandler));
    }

    /// <summary>
    /// Stop coroutine
    /// </summary>
    public static void StopCorousync(Coroutine coroutine)
    {
        m_instance.StopCoroutine(coroutine);
    }

    /// <summary>
    /// Exception catcher for waterfall
    /// </summary>
    public class CorousyncExceptionCatcher : IEnumerator
    {
        readonly IEnumerator m_sourceCoroutine;
        readonly Action<Exception> m_exceptionHandler;

        public CorousyncExceptionCatcher(IEnumerator sourceCoroutine, Action<Exception> exceptionHandler)
        {
            m_sourceCoroutine = sourceCoroutine;
            m_exceptionHandler = exceptionHandler;
        }

        /// <summary>
        /// Only exceptions raised while the wrapped iterator advances are caught. Code that a
        /// step's own callbacks run later, outside MoveNext, is not covered. With a handler
        /// present, the handler runs and returning false ends the coroutine.
        /// </summary>
        public bool MoveNext()
        {
            try
            {
                return m_sourceCoroutine.MoveNext();
            }
            catch (Exception e)
            {
                if (m_exceptionHandler == null)
                {
                    throw e;
                }

                m_exceptionHandler(e);
                return false;
            }
        }

        public void Reset()
        {
            m_sourceCoroutine.Reset();
        }

        public object Current
        {
            get
            {
                return m_sourceCoroutine.Current;
            }
        }
    }

    #endregion
}
