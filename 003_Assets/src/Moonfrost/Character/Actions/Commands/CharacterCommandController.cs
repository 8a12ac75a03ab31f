/*
 * Runs a character's queued commands from a per-frame coroutine that the constructor starts and
 * Dispose stops. On each pass it drops a finished or missing current command and promotes the
 * queue head. It asks the action mediator to approach the target while the character is out of
 * range, and executes the command once it is in range, setting the mediator's executing,
 * movement-block and rotation-block flags around it. Callers queue, stop, resume or reset commands
 * and pause navigation through fields that the loop reads on its next pass.
 */
using System.Collections;
using Moonfrost.Services;
using UnityEngine;
using Moonfrost.Character.Actions.Types;
namespace Moonfrost.Character.Actions.Commands
{
    public class CharacterCommandController : System.IDisposable
    {
        CommandQueue m_commandQueue = new CommandQueue();
        CoroutineManager _coroutineManager;
        ICharacterCommandExecutor _commandExecutor;
        IInputDataMediatorInfo _characterInformationMediator;
        Moonfrost.Character.Actions.Mediators.IActionMediatorProvider _actionMediator;
        /// <summary>
        /// This flag gates only new approach requests; a command already executing is not affected
        /// by PauseNavigation.
        /// </summary>
        bool _canNavigate = true;
        Coroutine _updateCommandQueueRoutine;
        /// <summary>
        /// Set once an approach is requested, so the mediator is not notified again every frame; it
        /// is cleared when the command executes or the current command is dropped.
        /// </summary>
        bool _isNavigating;
        /// <summary>
        /// Set when StopCommand finds nothing current but work still queued, so the next command to
        /// execute is stopped right after it starts.
        /// </summary>
        bool _hasStopped;
        
        public CharacterCommandController(CoroutineManager coroutineManager, ICharacterCommandExecutor commandExecutor, IInputDataMediatorInfo inputDataMediatorInfo,Moonfrost.Character.Actions.Mediators.IActionMediatorProvider actionMediator)
        {
            _coroutineManager = coroutineManager;
            _commandExecutor = commandExecutor;
            _characterInformationMediator = inputDataMediatorInfo;
            _actionMediator = actionMediator;
            StartQueueProcessing();
        }

        public void Dispose()
        {
            StopQueueProcessing();
        }

        public void StartQueueProcessing()
        {
            _updateCommandQueueRoutine = _coroutineManager.StartCoroutine(UpdateCommandQueue());
        }

        public void StopQueueProcessing()
        {
            _coroutineManager.StopCoroutine(_updateCommandQueueRoutine);
            _updateCommandQueueRoutine = null;
        }

        public void PauseNavigation()
        {
            _canNavigate = false;
        }

        public void ResumeNavigation()
        {
            _canNavigate = true;
        }

        public bool AddCommand(Command command)
        {
            return m_commandQueue.Push(command);
        }

        public bool AddReplaceCommand(Command command, out bool activeCancelled, out bool isCurrentCommand)
        {
            return m_commandQueue.Push(command, out activeCancelled, out isCurrentCommand);
        }

        public Command GetCurrentCommand()
        {
            return m_commandQueue.Current;
        }

        public bool HasCompletedCommand()
        {
            return m_commandQueue.Current != null && m_commandQueue.DurationTimerExpired;
        }

        public bool HasCurrentCommand()
        {
            // True while the command runs or its timer has not expired. A command promoted by
            // Advance but not yet executed has no finish time, so it also counts. Example: a
            // Duration of 2 executed at t=10 stays current until t=12, even if it stops running
            // earlier.
            return m_commandQueue.Current != null && (m_commandQueue.Current.IsCommandRunning() || !m_commandQueue.DurationTimerExpired);
        }

        public bool IsQueueRunning()
        {
            return _updateCommandQueueRoutine != null;
        }

        public void StopCommand()
        {
            m_commandQueue.Current?.Stop();
            if (m_commandQueue.Current == null && m_commandQueue.Count > 0)
            {
                _hasStopped = true;
            }
        }

        public void ResumeCommand()
        {
            m_commandQueue.Current?.Resume();
        }

        public void ResetCommands()
        {
            // The queue is wiped only when the current command is neither running nor timing, in
            // practice one promoted but not yet executed, such as one still out of range. Work in
            // progress, or no current command, leaves everything untouched.
            if (HasCurrentCommand())
            {
                if (m_commandQueue.Current.IsCommandRunning() || m_commandQueue.DurationTimerRunning)
                    return;
            }
            else
            {
                return;
            }
            

            m_commandQueue.ClearAll();
            _actionMediator.NotifyCommandsReset();
        }

        IEnumerator UpdateCommandQueue()
        {
            
            while (true)
            {
                bool hasCommand = HasCurrentCommand();

                Vector3 currentPosition = _characterInformationMediator.CharacterInformation.position;

                if (!hasCommand)
                {
                    // Clear No Commands
                    m_commandQueue.ClearCurrent();
                    _isNavigating = false;
                    _actionMediator.SetCurrentlyExecuting(false);
                    _actionMediator.SetBlockedMovement(false);
                    _actionMediator.SetBlockedRotation(false);
                    
                    // Advance only points Current at the queue head; the command stays in the list
                    // until Execute removes it.
                    if (m_commandQueue.Advance())
                        hasCommand = true;
                }
                

                //Request navigation to target if needed
                if (hasCommand && m_commandQueue.Current.AllowNavigationToTarget && _canNavigate && !_isNavigating)
                {
                    var current = m_commandQueue.Current;

                    // Destroyed Unity objects compare equal to null, so this skips targets whose
                    // object is gone while still accepting ITarget implementations that are not
                    // Unity objects.
                    if (current.Target != null && (!(current.Target is UnityEngine.Object) || (current.Target as UnityEngine.Object) != null))
                    {
                        var inRange = current.InRange(currentPosition);
                        if (!inRange)
                        {
                            _isNavigating = true;
                            _actionMediator.NotifyCommandApproaching(current);
                        }
                    }
                }
                
                
                // Not running with the timer idle means the command has not been executed yet,
                // because an expired one was already cleared at the top of the loop.
                if (hasCommand && !m_commandQueue.Current.IsCommandRunning() && !m_commandQueue.DurationTimerRunning)
                {
                    // Commands that don't navigate execute at once; the others wait for
                    // IsCommandInRange, which uses Position and MaxDistance rather than the
                    // target-based InRange that starts the approach.
                    var nextCommand = m_commandQueue.Current;

                    //Execute Command In Range Check
                    if(!nextCommand.AllowNavigationToTarget || IsCommandInRange(nextCommand))
                    {
                        //Stop Navigation To Target
                        _isNavigating = false;
                        _actionMediator.SetCurrentlyExecuting(true);
                        //Set if command want's to block movement.
                        _actionMediator.SetBlockedMovement(nextCommand.BlockMovement);
                        _actionMediator.SetBlockedRotation(nextCommand.BlockRotation);

                        // Execute removes the command from the list and starts its Duration timer.
                        m_commandQueue.Execute(_commandExecutor);
                        if (_hasStopped)
                        {
                            _hasStopped = false;
                            m_commandQueue.Current?.Stop();
                        }
                    
                        // A zero-duration command that is no longer running after Execute is
                        // neither running nor timing, so it is dropped now and the next command is
                        // promoted on the following frame.
                        if(!HasCurrentCommand())
                            m_commandQueue.ClearCurrent();
                    }
                    
                    
                }
                

                yield return null;
            }
        }

        bool IsCommandInRange(Command command)
        {
            Vector3 currentPosition = _characterInformationMediator.CharacterInformation.position;
            Vector3 distance =command.Position - currentPosition;

            // Example: Position (3,4,0) with the character at the origin gives a distance of 5,
            // which passes for a MaxDistance of 5 because the comparison is inclusive.
            return distance.magnitude <= command.MaxDistance;
        }
    }
}
