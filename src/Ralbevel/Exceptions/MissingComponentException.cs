using System;

namespace Ralbevel.Exceptions
{
    /// <summary>
    /// Thrown when a component that the program needs cannot be loaded.
    /// </summary>
    public class MissingComponentException : Exception
    {
        public MissingComponentException(string componentName, ActionType action)
            : base("The required component \"" + componentName + "\" is missing or not registered. Please reinstall the program.")
        {
            ComponentName = componentName;
            Action = action;
        }

        public string ComponentName { get; private set; }

        public ActionType Action { get; private set; }
    }
}
