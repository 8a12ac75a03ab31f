/*
 * Holds pending commands in arrival order, plus one current command and a finish time that times
 * it. Advance points Current at the head without removing it. Execute removes the command and
 * starts a timer of its Duration, measured in time since level load. Both Push overloads reject
 * nulls, duplicates and pushes that go past a command's queue-size limit.
 */
using System.Collections.Generic;
using Moonfrost.Character.Actions.Types;
using UnityEngine;
using System;

namespace Moonfrost.Character.Actions.Commands
{
    public class CommandQueue
    {
        List<Command> m_commands = new List<Command>();
        /// <summary>
        /// -1 marks a current command not yet executed. Only Advance resets it, so ClearCurrent and
        /// ClearAll leave the last finish time in place.
        /// </summary>
        float m_commandFinishTime = -1f;

        public Command Current { get; private set; }

        public bool DurationTimerRunning => m_commandFinishTime > Time.timeSinceLevelLoad;
        /// <summary>
        /// The positive check makes the -1 sentinel read as not expired.
        /// </summary>
        public bool DurationTimerExpired => (m_commandFinishTime > 0 && !DurationTimerRunning);


        public int Count => m_commands.Count;

        public bool Advance()
        {
            if (m_commands.Count < 1)
                return false;

            Current = m_commands[0];
            m_commandFinishTime = -1;
            return true;
        }

        public float DurationRemaining => m_commandFinishTime - Time.timeSinceLevelLoad;

        public bool Push(Command command)
        {
            if (command == null)
                return false;

            if (m_commands.Contains(command) || command == Current)
                return false;

            int commandsUsed = 0;
            if (Current != null && m_commandFinishTime > 0)
                commandsUsed = 1;


            // A positive limit caps the queued commands plus an executed current one; a limit of
            // zero or less means no cap. Example: a limit of 2 with one command queued and one
            // executed current gives 1+1=2, so the push is refused.
            if (command.MaxCommandQueueSize > 0)
            {
                if (command.MaxCommandQueueSize <= m_commands.Count + commandsUsed)
                    return false;
            }

            m_commands.Add(command);
            return true;
        }

        public bool Push(Command command, out bool cancelled,out bool isCurrentCommand)
        {
            cancelled = false;
            isCurrentCommand = false;

            if (command == null)
                return false;

            // Re-pushing the current command is ignored while it is pending or timing. Once its
            // timer has expired, or when the command is only queued, the push cancels it instead.
            if (command == Current && !DurationTimerExpired)
                return false;


           
            if (m_commands.Contains(command) || command == Current)
            {
                cancelled = true;

                if (command == Current)
                {
                    isCurrentCommand = true;
                    Current = null;
                }

                m_commands.Remove(command);
                return false;
            }
            int commandsUsed = 0;
            if (Current != null && m_commandFinishTime > 0)
                commandsUsed = 1;


            if (command.MaxCommandQueueSize > 0)
            {
                if (command.MaxCommandQueueSize <= m_commands.Count+commandsUsed)
                    return false;
            }

            m_commands.Add(command);
            return true;
        }

        public bool Execute(ICharacterCommandExecutor user)
        {
            // Current must be non-null here; Advance left it in the list, so it is removed now.
            m_commands.Remove(Current);
            m_commandFinishTime = Current.Duration + Time.timeSinceLevelLoad;
            return Current.Execute(user);
        }

        public void ClearCurrent()
        {
            Current = null;
        }

        public void ClearQueue()
        {
            m_commands.Clear();
            
        }
        
        public void ClearAll()
        {
            Current = null;
            m_commands.Clear();
            
        }
    }
}
