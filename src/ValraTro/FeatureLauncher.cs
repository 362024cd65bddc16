using Autodesk.AutoCAD.CustomMigrator;

namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// The outcome of a feature.
    /// </summary>
    public enum LaunchResult
    {
        Succeeded,
        Failed,
    }

    /// <summary>
    /// Runs one feature of the program: builds its startup environment, checks its
    /// prerequisites, runs it and turns the outcome into the exit code.
    /// </summary>
    public abstract class FeatureLauncher
    {
        /// <summary>
        /// The environment of the feature; each subclass sets it in its constructor.
        /// </summary>
        public MutexStartupEnvironment StartupEnv { get; protected set; }

        /// <summary>
        /// Runs the feature and returns the process exit code: 0 when it succeeded, 1 when a
        /// prerequisite is missing or it failed.
        /// </summary>
        public int Launch()
        {
            StartupEnv.LoadAndValidate();
            StartupEnv.BuildEnvironment();
            OnStartUpEnvironmentBuilt();

            LaunchResult result = CheckPrerequisite() ? LaunchImp() : LaunchResult.Failed;
            return result == LaunchResult.Succeeded ? 0 : 1;
        }

        /// <summary>
        /// Called once the environment is built, before the prerequisites are checked. The base
        /// has nothing to do here.
        /// </summary>
        protected virtual void OnStartUpEnvironmentBuilt()
        {
        }

        /// <summary>
        /// Whether the feature can run; a subclass tells the user why not.
        /// </summary>
        protected abstract bool CheckPrerequisite();

        /// <summary>
        /// Runs the feature.
        /// </summary>
        protected abstract LaunchResult LaunchImp();
    }
}
