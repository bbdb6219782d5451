using System;

namespace RbmCommon.Interfaces
{
    /// <summary>
    /// Colour bands for colouring elements, generic over the colour type of the host application.
    /// A derived class builds RedColor, GreenColor, YellowColor and OrangeColor from the shades in
    /// its static constructor.
    /// </summary>
    public abstract class RBMElementColor<T>
    {
        protected static Tuple<byte, byte, byte> RedShade { get; } = Tuple.Create((byte)255, (byte)0, (byte)0);

        protected static Tuple<byte, byte, byte> GreenShade { get; } = Tuple.Create((byte)0, (byte)200, (byte)0);

        protected static Tuple<byte, byte, byte> YellowShade { get; } = Tuple.Create((byte)255, (byte)255, (byte)0);

        protected static Tuple<byte, byte, byte> OrangeShade { get; } = Tuple.Create((byte)255, (byte)128, (byte)0);

        protected static T RedColor { get; set; }

        protected static T GreenColor { get; set; }

        protected static T YellowColor { get; set; }

        protected static T OrangeColor { get; set; }

        /// <summary>
        /// The bands of the RP1 indicator: up to 5 connections green, 6 to 12 yellow, 13 to 16
        /// orange, more than 16 red.
        /// </summary>
        public T GetColorByConnectionCount(int numberOfConnections)
        {
            if (numberOfConnections <= 5)
            {
                return GreenColor;
            }

            if (numberOfConnections <= 12)
            {
                return YellowColor;
            }

            if (numberOfConnections <= 16)
            {
                return OrangeColor;
            }

            return RedColor;
        }

        /// <summary>
        /// Cycles through green, yellow, orange and red, so that neighbouring sequence numbers get
        /// different colours: 1 green, 2 yellow, 3 orange, 4 red, 5 green and so on.
        /// </summary>
        public T GetColorByAssemblySequence(int assemblySequenceNumber)
        {
            switch (((assemblySequenceNumber - 1) % 4 + 4) % 4)
            {
                case 0:
                    return GreenColor;
                case 1:
                    return YellowColor;
                case 2:
                    return OrangeColor;
                default:
                    return RedColor;
            }
        }
    }
}
