using System.Windows;

namespace PVA.Project
{
    /// <summary>
    /// The open windows that dialogs take as their owner; each window registers itself (or its
    /// opener registers it) when it opens.
    /// </summary>
    public static class OwnerWindowService
    {
        public static Window MainWindow { get; set; }

        public static Window ProjectWizardWindow { get; set; }

        public static Window LoadModelWindow { get; set; }

        public static Window LoadInverterWindow { get; set; }

        public static Window AutoFillTreeWindow { get; set; }
    }
}
