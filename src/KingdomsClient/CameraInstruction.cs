/*
 * Describes one camera step: its kind, its duration and the cell it targets.
 */
using System;
using KingdomsRealm;

namespace KingdomsClient
{
    public class CameraInstruction
    {
        public CameraInstructionType Type { get; set; }

        public float Time { get; set; }

        public GridCell Cell { get; set; }
    }
}
