// Stand-in for Windows Workflow Foundation 3 (System.Workflow.*), which no registry serves and Mono
// ships without types. It holds only what NorthwindActivities and its XOML markup use, and runs a
// workflow synchronously on one thread pool thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Workflow.ComponentModel;
using System.Xml;

namespace System.Workflow.ComponentModel
{
    public class DependencyProperty
    {
        internal object DefaultValue;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType)
        {
            // An unset value type property reads as that type's default.
            return new DependencyProperty { DefaultValue = propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null };
        }
    }

    public enum ActivityExecutionStatus
    {
        /// <summary>
        /// Only Closed exists in this stub, whereas WF3 also defines Initialized, Executing,
        /// Canceling, Closing, Compensating and Faulting.
        /// </summary>
        Closed
    }

    public class ActivityExecutionContext
    {
    }

    public class Activity
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dependencyProperty)
        {
            object value;
            return this.values.TryGetValue(dependencyProperty, out value) ? value : dependencyProperty.DefaultValue;
        }

        public void SetValue(DependencyProperty dependencyProperty, object value)
        {
            this.values[dependencyProperty] = value;
        }

        protected internal virtual ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            return ActivityExecutionStatus.Closed;
        }
    }

    public class CompositeActivity : Activity
    {
        public IList<Activity> Activities { get; } = new List<Activity>();
    }
}

namespace System.Workflow.Activities
{
    public class SequenceActivity : CompositeActivity
    {
        /// <summary>
        /// Children run here by direct calls, in order, on the calling thread; WF3 instead
        /// schedules each child and waits for it to close.
        /// </summary>
        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            foreach (Activity activity in this.Activities)
            {
                activity.Execute(executionContext);
            }
            return ActivityExecutionStatus.Closed;
        }
    }

    public class SequentialWorkflowActivity : SequenceActivity
    {
    }
}

namespace System.Workflow.Runtime
{
    public class WorkflowCompletedEventArgs : EventArgs
    {
    }

    public class WorkflowTerminatedEventArgs : EventArgs
    {
        public Exception Exception { get; internal set; }
    }

    public class WorkflowInstance
    {
        private readonly WaitCallback run;

        internal WorkflowInstance(WaitCallback run)
        {
            this.run = run;
        }

        public void Start()
        {
            ThreadPool.QueueUserWorkItem(this.run);
        }
    }

    public class WorkflowRuntime : IDisposable
    {
        private const string ClrNamespace = "clr-namespace:";

        public event EventHandler<WorkflowCompletedEventArgs> WorkflowCompleted;
        public event EventHandler<WorkflowTerminatedEventArgs> WorkflowTerminated;

        public WorkflowInstance CreateWorkflow(XmlReader workflowDefinitionReader)
        {
            XmlDocument document = new XmlDocument();
            document.Load(workflowDefinitionReader);
            Activity root = CreateActivity(document.DocumentElement);
            return new WorkflowInstance(delegate { this.Run(root); });
        }

        /// <summary>
        /// Does nothing in this stub, while WF3's Dispose stops the runtime and its running
        /// instances.
        /// </summary>
        public void Dispose()
        {
        }

        // Exactly one of the two events is raised per run.
        private void Run(Activity root)
        {
            try
            {
                root.Execute(new ActivityExecutionContext());
            }
            catch (Exception exception)
            {
                this.WorkflowTerminated?.Invoke(this, new WorkflowTerminatedEventArgs { Exception = exception });
                return;
            }
            this.WorkflowCompleted?.Invoke(this, new WorkflowCompletedEventArgs());
        }

        // An element is the activity of its name: type N.<name> in assembly A for the namespace
        // "clr-namespace:N;Assembly=A", else this assembly's (the workflow namespace).
        private static Activity CreateActivity(XmlElement element)
        {
            Type type = Array.Find(typeof(Activity).Assembly.GetTypes(), t => t.Name == element.LocalName);
            if (element.NamespaceURI.StartsWith(ClrNamespace))
            {
                string[] parts = element.NamespaceURI.Substring(ClrNamespace.Length).Split(';');
                type = Assembly.Load(parts[1].Substring(parts[1].IndexOf('=') + 1)).GetType(parts[0] + "." + element.LocalName);
            }

            Activity activity = (Activity)Activator.CreateInstance(type);
            foreach (XmlAttribute attribute in element.Attributes)
            {
                // x: attributes and namespace declarations carry a namespace; plain ones set a property.
                if (attribute.NamespaceURI.Length == 0)
                {
                    PropertyInfo property = type.GetProperty(attribute.LocalName);
                    property.SetValue(activity, Convert.ChangeType(attribute.Value, property.PropertyType, CultureInfo.InvariantCulture), null);
                }
            }
            foreach (XmlElement child in element.SelectNodes("*"))
            {
                ((CompositeActivity)activity).Activities.Add(CreateActivity(child));
            }
            return activity;
        }
    }
}
