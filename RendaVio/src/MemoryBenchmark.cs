using System;
using System.Diagnostics;
using Moto;
using ZendaZa;

namespace RendaVio
{
    public class MemoryBenchmark : CitTest
    {
        #region Properties
        private string TAG { get { return GetType().FullName; } }
        #endregion

        #region Methods

        protected override StepResult TestRun(IDevice device, ICache cache)
        {
            // This measures the available RAM of the station PC, not the phone. Megabytes are
            // divided by 1000, so 2000 MB gives 2.0.
            var ramCounter = new PerformanceCounter("Memory", "Available MBytes");
            // Mono has no "Memory" category (its counter reads 0); its "Mono Memory" counter
            // gives the same figure in bytes.
            bool mono = Type.GetType("Mono.Runtime") != null;
            if (mono)
                ramCounter = new PerformanceCounter("Mono Memory", "Available Physical Memory");

            var availableRamGbs = ((int)(ramCounter.NextValue() / (mono ? 1024 * 1024 : 1))) / 1000.0;

            return CheckLimits(device, "RAM_GB", availableRamGbs, 1.5, 128);
        }
        #endregion
    }
}
