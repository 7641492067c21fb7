/*
 * Hosts an EVC-specific child view inside a UserControl, creating it by reflection from a type
 * name only when the session's connected meter is an EVC. The FullyQualifiedClassName setter
 * resolves the name and instantiates the type as IView. It then shows that view as Content. Every
 * IView member then forwards to that child. With no child, Start and Stop report true, while the
 * change, validation, writability and restart flags report false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls;
using Norvatec.FlowGate500.Domain.Security;
using Norvatec.FlowGate500.Infrastructure.Trace;
using Norvatec.FlowGate500.UserInterface.Session;
using Norvatec.FlowGate500.UserInterface.UserStory.Contracts;
using System.Windows;

namespace Norvatec.FlowGate500.UserInterface.UserStory.ParameterChange.EVC
{
    public class ConditionalEVCControlViewer : UserControl, IView
    {
        #region ctor
        public ConditionalEVCControlViewer()
        {
        }
        #endregion

        public IView ChildView { get; private set; }

        public string UserStoryName { get; set; }

        public bool ContainsUnwrittenChanges => ChildView != null && ChildView.ContainsUnwrittenChanges;

        public bool HasValidationErrors => ChildView != null && ChildView.HasValidationErrors;

        public bool IsAccessGranted { get; private set; }

        public IEnumerable<UserRole> AccessGrantedForRoles { get; set; }

        public bool ContainsWritableValues => ChildView != null && ChildView.ContainsWritableValues;

        public string Title { get; set; }

        public string FullyQualifiedClassName
        {
            set
            {
                // The child is created at most once: assigning a name again while ChildView is set
                // does nothing. Without a connected EVC meter, the setter acts only in the
                // designer.
                if (UserSession.ConnectedMeter != null && UserSession.ConnectedMeter.IsEVC && ChildView == null)
                {
                    Type type = GetType(value);

                    if (type != null)
                    {
                        // Activator.CreateInstance needs a public parameterless constructor. The
                        // cast throws InvalidCastException if the resolved type does not implement
                        // IView.
                        ChildView = (IView)Activator.CreateInstance(type);
                        Content = ChildView;
                    }
                    else
                    {
                        // error
                        Content = new Label { Content = "[EVCViewer: ERROR CREATING " + value + "]" };
                        // An unresolved name leaves ChildView null, so every forwarding member
                        // behaves as if no child exists.
                        Tracer.Trace(SeverityLevel.Error, "EVCModule", "EVCModule.Set", "error creating type: " + value);
                    }
                }
                else if (DesignerProperties.GetIsInDesignMode(this))
                {
                    // In the designer, a placeholder showing the type name replaces the child, and
                    // nothing is instantiated.
                    StackPanel panel = new StackPanel() { Orientation = Orientation.Vertical };
                    panel.Children.Add(new TextBox() { Text = "EVC: " + value });

                    Content = panel;
                }
            }
        }

        public void CommitChanges()
        {
            if (ChildView != null)
            {
                ChildView.CommitChanges();
            }
        }

        public bool Start()
        {
            // With no child there is nothing to start, so the result is true; the same holds for
            // Stop.
            return ChildView == null || ChildView.Start();
        }

        public bool Stop()
        {
            return ChildView == null || ChildView.Stop();
        }

        public void StartDataBinding(string userStoryName)
        {
            if (ChildView != null)
            {
                ChildView.StartDataBinding(userStoryName);
            }
        }

        public bool RequiresRestart => ChildView != null && ChildView.RequiresRestart;

        /// <summary>
        /// Type.GetType only finds assembly-qualified names or types in the calling assembly and
        /// mscorlib. A namespace-qualified name from another assembly is found by the loop over
        /// loaded assemblies, and the first match wins. Assemblies not yet loaded are not searched,
        /// so such a name yields null.
        /// </summary>
        private Type GetType(string typeName)
        {
            Type type = Type.GetType(typeName);

            if (type != null)
            {
                return type;
            }

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(typeName);
                if (type != null)
                {
                    return type;
                }
            }

            return null;
        }
    }
}
