/*
 * Abstract base for every widget, holding shared position, size, depth, duration and identity,
 * plus a helper that maps a speed level to a scroll step.
 */
using System;

namespace Brireria.Core.Program.JtProgram
{
    public abstract class JtWidgetContainer : IJtTranslator
    {
        public abstract string ToTrafficProtocol();
        public abstract JtTranslatorCode ToTrafficModel<T>(T translateData);
        public Guid? Uuid { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public int W { get; set; }

        public int H { get; set; }

        public int Z { get; set; }

        public long Duration { get; set; }

        /// <summary>
        /// Speeds above 10 are capped at 10. A speed of 1 or less gives 0.33, 2 gives 0.5, and
        /// higher values give speed minus 2, so 7 gives 5 and 15 gives 8.
        /// </summary>
        public static float GetScrollSpeedByPix(int effectSpeed)
        {
            int cappedSpeed = Math.Min(10, effectSpeed);
            if (cappedSpeed <= 1)
                return 0.33f;
            else if (cappedSpeed == 2)
                return 0.5f;
            else
                return cappedSpeed - 2f;
        }
    }
}
