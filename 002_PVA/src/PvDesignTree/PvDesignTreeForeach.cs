using Lanlevio.SchemaUtils;

namespace PVA.PvDesignTree
{
    /// <summary>
    /// Walks a design, or a part of it, as the project file holds it, and calls a hook for every
    /// string, combiner and module on the way (depth first, in design order).
    /// </summary>
    public abstract class PvDesignTreeForeach
    {
        /// <summary>
        /// Called for each string, before its modules. Does nothing unless overridden.
        /// </summary>
        protected virtual void PvStringHook(PvStringType pvString)
        {
        }

        /// <summary>
        /// Called for each combiner, before what it holds. Does nothing unless overridden.
        /// </summary>
        protected virtual void PvCombinerHook(CombinerType combiner)
        {
        }

        /// <summary>
        /// Called for each module. Does nothing unless overridden.
        /// </summary>
        protected virtual void PvModuleHook(PvModuleType pvModule)
        {
        }

        protected void Run(PvDesignType pvDesign)
        {
            if (pvDesign.Inverters == null)
            {
                return;
            }
            foreach (PvInverterType inverter in pvDesign.Inverters)
            {
                Run(inverter);
            }
        }

        protected void Run(PvInverterType pvInverter)
        {
            if (pvInverter.PowerPointTrackers == null)
            {
                return;
            }
            foreach (PowerPointTrackerType tracker in pvInverter.PowerPointTrackers)
            {
                if (tracker.DcInputs == null)
                {
                    continue;
                }
                foreach (InverterDcInputType dcInput in tracker.DcInputs)
                {
                    if (dcInput.DcSources == null)
                    {
                        continue;
                    }
                    foreach (DcSourceType dcSource in dcInput.DcSources)
                    {
                        Run(dcSource);
                    }
                }
            }
        }

        protected void Run(DcSourceType dcSource)
        {
            PvStringType pvString = dcSource as PvStringType;
            if (pvString != null)
            {
                PvStringHook(pvString);
                if (pvString.Modules != null)
                {
                    foreach (PvModuleType pvModule in pvString.Modules)
                    {
                        Run(pvModule);
                    }
                }
            }

            CombinerType combiner = dcSource as CombinerType;
            if (combiner != null)
            {
                PvCombinerHook(combiner);
                if (combiner.DcSources != null)
                {
                    foreach (DcSourceType child in combiner.DcSources)
                    {
                        Run(child);
                    }
                }
            }
        }

        protected void Run(PvModuleType pvModule)
        {
            PvModuleHook(pvModule);
        }
    }
}
