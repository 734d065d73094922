/*
 * Holds one process-wide Target value, which defaults to Pocket until assigned.
 */
namespace Rendario.TrainingApps.Common {
    public class Precompile {
        public static Target Target;
    }

    public enum Target {
        Pocket, Emu, Desktop, CE, Juniper
    }
}
