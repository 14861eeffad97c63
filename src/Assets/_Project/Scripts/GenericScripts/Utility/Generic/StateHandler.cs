/*
 * Base component for string-named states, each played as a queue of actions by the
 * ProcessQueueLoop coroutine started in Start. Subclasses fill actionQueue in CreateActionQueue
 * and rank states in GetPriorityOfState. When a state's actions run out, OnStateFinished reports
 * it, and the next queued state (or null if none) is set up. An action returns true when the loop
 * must pause until waitingForAction is cleared by WaitForFrames, FinishedWaitingForAction or
 * Interrupt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class StateHandler : MonoBehaviour
{
    /// <summary>
    /// Returning true makes the loop wait until waitingForAction is cleared; returning false lets
    /// the next action run in the same frame.
    /// </summary>
    protected delegate bool StateAction();
    // Communication Delegates
    public Action<string> OnStateFinished;

    // State Variables
    string currentState = null;
    /// <summary>
    /// Starting at -1 lets a state of priority -1 or higher interrupt before any state has been set
    /// up.
    /// </summary>
    int currentPriority = -1;

    // State Actions
    Queue<string> queuedStates = new Queue<string>();
    protected Queue<StateAction> actionQueue = new Queue<StateAction>();

    // State Helper Methods
    bool waitingForAction = false;
    /// <summary>
    /// Set by Interrupt so the interrupted state ends without an OnStateFinished call.
    /// </summary>
    bool interruptSkip = false;

    // State Properties
    public string CurrentState { get { return currentState; } }
    public int CurrentPriority { get { return currentPriority; } }

    /// <summary>
    /// Overrides must call base.Start, or no state ever runs.
    /// </summary>
    protected virtual void Start()
    {
        StartCoroutine("ProcessQueueLoop");
    }

    /// <summary>
    /// Replaces any pending states with this one. With shouldInterrupt, it also cuts the current
    /// state short, but only when the new state's priority is at least the current one, and it
    /// suppresses the finished callback for the cut state.
    /// </summary>
    public virtual void SetNextState(string nextState, bool shouldInterrupt = false)
    {
        // Clear upcoming states
        if(queuedStates.Count > 0)
        {
            queuedStates.Clear();
        }

        // Queue new state to be next
        queuedStates.Enqueue(nextState);

        // Optional parameter to skip things like death
        int nextStatePriority = GetPriorityOfState(nextState);
        if (shouldInterrupt && nextStatePriority >= currentPriority)
        {
            Interrupt(skipCallback: true);
        }
    }

    public void QueueState(string queueState)
    {
        queuedStates.Enqueue(queueState);
    }

    public void ClearQueuedStates()
    {
        queuedStates.Clear();
    }

    /// <summary>
    /// Clearing the actions makes the loop treat the current state as done on its next pass.
    /// Resetting waitingForAction also ends any wait in progress.
    /// </summary>
    public void Interrupt(bool skipCallback = false)
    {
        interruptSkip = skipCallback;
        actionQueue.Clear();
        StopCoroutine("WaitForFrames");
        waitingForAction = false;
    }

    #region Generic State Action Helpers
    /// <summary>
    /// Pauses the state for the given number of frames; a count of 0 or less clears the wait at
    /// once.
    /// </summary>
    protected void ScheduleWaitForFrame(int frames = 1)
    {
        actionQueue.Enqueue(() => {
            StartCoroutine("WaitForFrames", frames);
            return true;
        });
    }

    private IEnumerator WaitForFrames(int frames)
    {
        int frameCount = frames;
        while (frameCount > 0)
        {
            yield return null;
            frameCount--;
        }
        waitingForAction = false;
    }

    protected void ScheduleDebug(string message)
    {
        actionQueue.Enqueue(() => {
            Debug.Log(message);

            return false;
        });
    }

    protected void ScheduleMoveGameObject(GameObject go, Vector3 newPosition)
    {
        actionQueue.Enqueue(() => {
            go.transform.position = newPosition;

            return false;
        });
    }

    protected void ScheduleGameObjectActive(GameObject go, bool enabled)
    {
        actionQueue.Enqueue(() => {
            go.SetActive(enabled);

            return false;
        });
    }

    /// <summary>
    /// The spawn position uses this object's position when the action runs, not when it is
    /// scheduled.
    /// </summary>
    protected void ScheduleGameObjectSpawn(GameObject go, Vector3 offset = new Vector3())
    {
        actionQueue.Enqueue(() => {
            // Spawn new game object
            Instantiate(go, transform.position + offset, Quaternion.identity);

            return false;
        });
    }
    #endregion

    #region Abstract Methods
    protected abstract void CreateActionQueue(string state);
    protected abstract int GetPriorityOfState(string state);
    #endregion

    #region Private Methods
    /// <summary>
    /// With no queued state, null is passed to both abstract methods, so they must accept it. If no
    /// actions are built for null, the loop repeats this every frame and calls OnStateFinished with
    /// null each time.
    /// </summary>
    private void SetupNextState()
    {
        string nextQueuedState = null;

        if (queuedStates.Count > 0)
        {
            nextQueuedState = queuedStates.Dequeue();
        }

        // Setup new actions
        CreateActionQueue(nextQueuedState);

        currentPriority = GetPriorityOfState(nextQueuedState);
        currentState = nextQueuedState;
    }

    /// <summary>
    /// For actions that return true and finish later, for example from a callback. Clears the flag
    /// that WaitForActionToComplete polls.
    /// </summary>
    protected void FinishedWaitingForAction()
    {
        waitingForAction = false;
    }
    #endregion

    #region Coroutines
    private IEnumerator ProcessQueueLoop()
    {
        while(true)
        {
            if(actionQueue.Count <= 0)
            {
                // Inform states have finshed for all their actions to complete
                if (OnStateFinished != null && !interruptSkip)
                {
                    OnStateFinished.Invoke(currentState);
                }

                // Check for interrupt skip
                if(interruptSkip)
                {
                    interruptSkip = false;
                }

                // Move onto next state in queue
                SetupNextState();
                // Yields once after each state change, so a new state's first action starts on the
                // next frame.
                yield return null;
            }
            
            // Execute next state action
            bool actionNeedsToWait = false;
            if(actionQueue.Count > 0)
            {
                var action = actionQueue.Dequeue();
                waitingForAction = true;
                // waitingForAction is set before every action. Actions returning false leave it
                // true, but the loop only waits on it after an action returns true.
                actionNeedsToWait = action();
            }

            // Need to wait for something to finish
            if(actionNeedsToWait)
            {
                yield return StartCoroutine(WaitForActionToComplete());
            }
        }
    }

    private IEnumerator WaitForActionToComplete()
    {
        // Wait for action to complete
        while(waitingForAction)
        {
            yield return null;
        }
    }
    #endregion
}
