/*
 * Records a master type placed on a grid cell, read from or written to text as the type name
 * followed by the cell's X and Y, each separated by spaces.
 */
using System;
using UnityEngine;
using System.IO;

namespace KingdomsRealm
{
    public class AssignedMasterDetails
    {
        /// <summary>
        /// Four hours expressed in seconds: 4 * 60 * 60 = 14400.
        /// </summary>
        public const int CooldownTime = 4 * 60 * 60;

        public AssignedMasterDetails(TextReader reader)
        {
            MasterType = (MasterType)Enum.Parse(typeof (MasterType), ParsingHelpers.ReadWord(reader));

            CellX = int.Parse(ParsingHelpers.ReadWord(reader));
            CellY = int.Parse(ParsingHelpers.ReadWord(reader));
        }

        public AssignedMasterDetails(GridCell gridCell, MasterType masterType)
        {
            CellX = gridCell.X;
            CellY = gridCell.Y;
            MasterType = masterType;
        }

        /// <summary>
        /// Serialize does not write this flag, so an instance read back from a reader starts with
        /// it false.
        /// </summary>
        public bool Removeable { get; set; }

        public int CellX { get; private set; }

        public int CellY { get; private set; }

        public MasterType MasterType { get; private set; }

        public string Serialize(bool serverSave)
        {
            return MasterType + " " +
                   CellX + " " +
                   CellY + " ";
        }
    }
}
