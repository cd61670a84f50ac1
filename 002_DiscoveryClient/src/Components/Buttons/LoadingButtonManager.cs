/*
 * Keeps one shared, locked list of bindings that tie a component's click method and loading events
 * to a LoadingButton found by id. A component first calls SetupComponent, which reads its
 * LoadingButtonEvents attributes into bindings. A button then calls RegisterButton to attach
 * itself to matching bindings that have no button yet. Attaching wires the button's Clicked event
 * to the bound method and the target's start and end events to the button's loading handlers.
 * DisposeComponent and RemoveButton undo this wiring.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace Discovery.Client.Components.Buttons
{
    public static class LoadingButtonManager
    {
        /// <summary>
        /// Groups bindings by component type and button id and keeps only the most recently added
        /// binding in each group. It then drops groups whose binding already has a button. The
        /// result is copied to an array under the lock, so callers can enumerate it after the lock
        /// is released.
        /// </summary>
        private static IEnumerable<ComponentBinding> ComponentToFill
        {
            get
            {
                lock (_syncRoot)
                {
                    return _componentBindings
                        .GroupBy(g => (g.Component.GetType(), g.ButtonId))
                        .SelectMany(f => f.TakeLast(1))
                        .Where(w => w.Button == null)
                        .ToArray();
                }
            }
        }

        /// <summary>
        /// Returns false when no open binding uses the button's id; the button is then left
        /// unattached.
        /// </summary>
        public static bool RegisterButton(LoadingButton button)
        {
            var found = false;

            foreach (var binding in ComponentToFill.Where(w => w.ButtonId == button.Id))
            {
                binding.AddButton(button);

                found = true;
            }

            return found;
        }

        public static bool TryGetButton(string id, out LoadingButton button)
        {
            lock (_syncRoot)
            {
                // When several bindings carry the id, the most recently added one that has a
                // button wins.
                button = _componentBindings.LastOrDefault(f => f.ButtonId == id && f.Button != null)?.Button;

                return button is not null;
            }
        }

        public static bool RemoveButton(LoadingButton button)
        {
            lock (_syncRoot)
            {
                var removed = false;

                foreach (var binding in _componentBindings.Where(w => w.Button == button))
                {
                    // The non-short-circuit | makes RemoveButton run on every matching binding,
                    // not just until the first true.
                    removed = binding.RemoveButton() | removed;
                }

                return removed;
            }
        }

        /// <summary>
        /// FromComponent is lazy, so attribute checks and reflection errors surface here during
        /// AddRange while the lock is held, and nothing is added if one fails.
        /// </summary>
        public static void SetupComponent(object component)
        {
            lock (_syncRoot)
            {
                var bindings = ComponentBinding.FromComponent(component);

                _componentBindings.AddRange(bindings);
            }
        }

        public static void SetupComponent(ComponentBinding componentBinding)
        {
            lock (_syncRoot)
            {
                _componentBindings.Add(componentBinding);
            }
        }

        public static void DisposeComponent(object component)
        {
            lock (_syncRoot)
            {
                // The matches are copied to an array first because the list is modified inside the
                // loop.
                foreach (var itemToRemove in _componentBindings.Where(w => w.Component == component).ToArray())
                {
                    itemToRemove.Dispose();
                    _componentBindings.Remove(itemToRemove);
                }
            }
        }

        /// <summary>
        /// Returns false without doing anything when no bound button has this id; otherwise runs
        /// the button's own click handling.
        /// </summary>
        public static async Task<bool> Execute(string buttonId)
        {
            if (TryGetButton(buttonId, out var button) is false)
            {
                return false;
            }

            await button.OnClicked();

            return true;
        }

        private static readonly List<ComponentBinding> _componentBindings = new();
        private static readonly object _syncRoot = new();

        /// <summary>
        /// One attribute use turned into a live link. The click delegate is compiled in the
        /// constructor, while the event wiring happens only when a button is attached.
        /// </summary>
        public class ComponentBinding : IDisposable
        {
            private readonly object _target;

            public ComponentBinding(object component, object target, string buttonId, string clickMethodName, string startEventName, string endEventName)
            {
                Component = component;
                _target = target;
                ButtonId = buttonId;
                ClickMethodName = clickMethodName;
                StartEventName = startEventName;
                EndEventName = endEventName;

                ComputeClick();
            }

            public object Component { get; }

            /// <summary>
            /// Falls back to the component when no target property was named or when that property
            /// returned null.
            /// </summary>
            public object Target => _target ?? Component;

            public string ButtonId { get; }

            public string ClickMethodName { get; }

            public string StartEventName { get; }

            public string EndEventName { get; }

            public LoadingButton Button { get; private set; }

            /// <summary>
            /// A previous button's Clicked handler is detached before the new one is stored. The
            /// start and end events are bound to the new button before its Clicked is subscribed.
            /// </summary>
            public void AddButton(LoadingButton button)
            {
                if (Button != null)
                {
                    Button.Clicked -= Button_Clicked;
                }

                Button = button;

                BindStartEvent();
                BindEndEvent();

                Button.Clicked += Button_Clicked;
            }

            /// <summary>
            /// Returns false when no button is attached, which makes repeated calls harmless.
            /// </summary>
            public bool RemoveButton()
            {
                if (Button == null)
                {
                    return false;
                }

                Button.Clicked -= Button_Clicked;

                UnbindStartEvent();
                UnbindEndEvent();

                Button = null;

                return true;
            }

            private Func<object, Task> _func;

            public async Task Execute()
            {
                await _func(Target);
            }

            private async Task Button_Clicked(LoadingButton arg)
            {
                await Execute();
            }

            /// <summary>
            /// Attributes are read with inheritance. A named target property must exist as a public
            /// property, or MissingMemberException is thrown; its getter is read once, at binding
            /// creation.
            /// </summary>
            public static IEnumerable<ComponentBinding> FromComponent(object component)
            {
                if (component is null)
                {
                    throw new ArgumentNullException(nameof(component));
                }

                var attrs = component.GetType().GetCustomAttributes<LoadingButtonEventsAttribute>(true);

                foreach (var attr in attrs)
                {
                    CheckAttribute(attr);

                    object target = null;

                    if (string.IsNullOrWhiteSpace(attr.TargetPropertyName) == false)
                    {
                        var property = component.GetType().GetProperty(attr.TargetPropertyName);

                        if (property is null)
                        {
                            throw new MissingMemberException($"Le type '{component.GetType()}' ne possède pas de propriété '{attr.TargetPropertyName}'.");
                        }

                        target = property.GetMethod.Invoke(component, null);
                    }

                    yield return new ComponentBinding(component, target, attr.LoadingButtonId, attr.MethodName, attr.StartEventName, attr.EndEventName);
                }
            }

            private static void CheckAttribute(LoadingButtonEventsAttribute attr)
            {
                if (string.IsNullOrWhiteSpace(attr.LoadingButtonId))
                {
                    throw new InvalidOperationException("Vous devez fournir une id de 'LoadingButton' à l'attribut 'LoadingButtonEventsAttribute'.");
                }

                if (string.IsNullOrWhiteSpace(attr.MethodName))
                {
                    throw new InvalidOperationException("Vous devez renseigner le paramètre 'MethodName' sur l'attribut 'LoadingButtonEventsAttribute'.");
                }

                if (string.IsNullOrWhiteSpace(attr.StartEventName))
                {
                    throw new InvalidOperationException("Vous devez renseigner le paramètre 'StartEventName' sur l'attribut 'LoadingButtonEventsAttribute'.");
                }

                if (string.IsNullOrWhiteSpace(attr.EndEventName))
                {
                    throw new InvalidOperationException("Vous devez renseigner le paramètre 'EndEventName' sur l'attribut 'LoadingButtonEventsAttribute'.");
                }
            }

            /// <summary>
            /// Looks up an instance method, public or not, on the runtime type of Target. It
            /// compiles a delegate that casts the object argument to that type and calls the
            /// method. The method must take no arguments and return a Task for the expression to
            /// build. Resolving this once here avoids reflection on every click.
            /// </summary>
            private void ComputeClick()
            {
                var methodInfo = Target.GetType().GetMethod(ClickMethodName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

                if (methodInfo is null)
                {
                    throw new MissingMethodException($"La méthode '{ClickMethodName}' n'existe pas dans le type '{Target.GetType()}'.");
                }

                var item = Expression.Parameter(typeof(object), "target");

                var expr = Expression.Lambda<Func<object, Task>>(Expression.Call(Expression.Convert(item, Target.GetType()), methodInfo), item).Compile();

                _func = expr;
            }

            private void BindStartEvent()
            {
                BindEvent(true);
            }

            private void BindEndEvent()
            {
                BindEvent(false);
            }

            private void UnbindStartEvent()
            {
                UnbindEvent(true);
            }

            private void UnbindEndEvent()
            {
                UnbindEvent(false);
            }

            private void BindEvent(bool isStart)
            {
                ModifyEvent(isStart, true, isStart ? StartEventName : EndEventName);
            }

            private void UnbindEvent(bool isStart)
            {
                ModifyEvent(isStart, false, isStart ? StartEventName : EndEventName);
            }

            /// <summary>
            /// The handler is built from the button's OnStartLoading or OnEndLoading method, so
            /// that method's signature must match the event's delegate type. The named event is
            /// looked up as a public event on Target. A missing event throws MissingMemberException
            /// directly. Failures while creating or attaching the delegate are wrapped in
            /// InvalidOperationException.
            /// </summary>
            private void ModifyEvent(bool isStart, bool add, string targetEventName)
            {
                var methodName = isStart ? "OnStartLoading" : "OnEndLoading";

                var eventInfo = Target.GetType().GetEvent(targetEventName)
                    ?? throw new MissingMemberException($"L'événement '{targetEventName}' n'existe pas pour le type '{Target.GetType()}'.");

                try
                {
                    var handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, Button, methodName);

                    (add ? eventInfo.AddMethod : eventInfo.RemoveMethod).Invoke(Target, new object[] { handler });
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException($"Impossible de connecter la méthode '{methodName}' à l'événement '{targetEventName}'.", ex);
                }
            }

            /// <summary>
            /// Only the first call has an effect. It detaches the button and its event handlers.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!_disposedValue)
                {
                    if (disposing)
                    {
                        RemoveButton();
                    }

                    _disposedValue = true;
                }
            }

            private bool _disposedValue;

            public void Dispose()
            {
                Dispose(disposing: true);
                GC.SuppressFinalize(this);
            }
        }
    }
}
