/*
 * Declares, on a component class, which loading button drives which method and which start and end
 * events. Several uses per class are allowed, and derived classes inherit them.
 */
namespace Discovery.Client.Components.Buttons
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public sealed class LoadingButtonEventsAttribute : Attribute
    {
        public LoadingButtonEventsAttribute(string loadingButtonId, string methodName, string startEventName, string endEventName)
        {
            LoadingButtonId = loadingButtonId;
            MethodName = methodName;
            StartEventName = startEventName;
            EndEventName = endEventName;
        }

        public string LoadingButtonId { get;  }

        public string MethodName { get; }

        public string StartEventName { get; }

        public string EndEventName { get; }

        /// <summary>
        /// Optional name of a public property whose value becomes the object whose method and
        /// events are used instead of the component.
        /// </summary>
        public string TargetPropertyName { get; set; }

        public string DisabledChangedEventName { get; set; }
    }
}
