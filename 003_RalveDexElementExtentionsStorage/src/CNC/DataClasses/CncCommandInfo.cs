/*
 * Holds one CNC command with its code string, a dimension measured from the start or end, a length
 * and a tolerance, as a mutable record whose properties read and write their backing fields
 * directly.
 */
using System.ComponentModel;

namespace RalveDex.ElementExtentions.StorageClasses.CNC.DataClasses
{
    public class CncCommandInfo : INotifyPropertyChanged
    {
        private CncCommand command;
        /// <summary>
        /// Starts empty, so an instance built with the parameterless constructor returns an empty
        /// string from CommandCode rather than null.
        /// </summary>
        private string commandCode = "";
        private double commandLength;
        private double dimensionFromStartEnd;
        private double commandTolerance;

        public CncCommandInfo()
        {
        }

        /// <summary>
        /// The dimension comes before the length here, unlike the field order, so callers must pass
        /// them in this order; both are doubles, so swapped arguments still compile.
        /// </summary>
        public CncCommandInfo(CncCommand command, string commandCode, double dimensionFromStartEnd, double commandLength, double commandTolerance)
        {
            this.command = command;
            this.commandCode = commandCode;
            this.dimensionFromStartEnd = dimensionFromStartEnd;
            this.commandLength = commandLength;
            this.commandTolerance = commandTolerance;
        }

        public CncCommand Command
        {
            get => command;
            set => command = value;
        }

        public string CommandCode
        {
            get => commandCode;
            set => commandCode = value;
        }

        public double DimensionFromStartEnd
        {
            get => dimensionFromStartEnd;
            set => dimensionFromStartEnd = value;
        }

        public double CommandTolerance
        {
            get => commandTolerance;
            set => commandTolerance = value;
        }

        public double CommandLength
        {
            get => commandLength;
            set => commandLength = value;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
