/*
 * Runs a queue of camera steps, one per delay. Each frame FrameStepUpdate counts the delay down;
 * once it reaches zero, it takes the instruction at the head of the queue, starts its pan or wait,
 * and sets the delay to that instruction's Time. IsProcessingInstructions stays true while steps
 * are queued or the last step's delay is still running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace KingdomsClient
{
    /// <summary>
    /// NOTE:
    /// - Puts the camera on rails to follow a set of instructions.
    /// - Handles the movement of the camera in a series of steps.
    /// - Currently, a single step is a pan and wait for a time
    /// </summary>
 
    public class CameraInstructor
    {
        public bool IsProcessingInstructions { get { return m_instructions.Count > 0 || m_nextInstructionDelay > 0; } }
        private float m_nextInstructionDelay = 0;
        private readonly List<CameraInstruction> m_instructions = new List<CameraInstruction>();
        private readonly ClientRealmState m_realmState;

        public CameraInstructor(ClientRealmState realmState)
        {
            m_realmState = realmState;
        }

        public void AddInstruction(CameraInstruction instruction)
        {
            m_instructions.Add(instruction);
        }

        public void AddInstructions(CameraInstruction[] instructions)
        {
            m_instructions.AddRange(instructions);
        }

        public void FrameStepUpdate()
        {
            m_nextInstructionDelay -= Time.deltaTime;

            // Example: queue Wait(2) then Pan(1). The first update sets the delay to 2 and drops
            // the wait. About two seconds later the pan starts and the delay becomes 1. One second
            // after that the delay is clamped to 0 and processing ends.
            if (m_nextInstructionDelay <= 0)
            {
                m_nextInstructionDelay = 0;
                if (m_instructions.Count > 0)
                {
                    var nextInstruction = m_instructions[0];

                    m_nextInstructionDelay = nextInstruction.Time;
                                        
                    switch (nextInstruction.Type)
                    {
                        case CameraInstructionType.Pan:
                            // A failed pan leaves the instruction at the head of the queue, but
                            // the delay is already set, so the pan is retried only after its Time
                            // has passed. The cell must be a ClientGridCell or the cast throws.
                            if (m_realmState.TryPanCamera((((ClientGridCell)nextInstruction.Cell).Position), nextInstruction.Time) == false)
                            {
                                return;
                            }
                            break;

                        case CameraInstructionType.Wait:
                            break;
                    }

                    m_instructions.RemoveAt(0);
                }
            }
        }
    }
}
