/*
 * Walks a WPF element and, recursively, its logical children, forcing each binding that carries
 * validation rules to push its value to the source so those rules run. It reports whether any
 * binding ended in error. It does not stop at the first failure, so every invalid binding in the
 * tree is run and marked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Norvatec.FlowGate500.UserInterface.UserStory.Base
{
    public static class Validator
    {
        public static bool IsValid(DependencyObject parent)
        {
            // Validate all the bindings on the parent
            bool valid = true;
            // Only locally set values are enumerated, which is where bindings on an element
            // appear.
            LocalValueEnumerator localValues = parent.GetLocalValueEnumerator();

            while(localValues.MoveNext()) 
            {
                LocalValueEntry entry = localValues.Current;

                if (System.Windows.Data.BindingOperations.IsDataBound(parent, entry.Property))
                {
                    Binding binding = BindingOperations.GetBinding(parent, entry.Property);

                    if (binding != null && binding.ValidationRules.Count > 0)
                    {
                        BindingExpression expression = BindingOperations.GetBindingExpression(parent, entry.Property);

                        if (expression != null)
                        {
                            // UpdateSource runs the binding's validation rules, and HasError then
                            // reflects their result.
                            expression.UpdateSource();

                            if (expression.HasError)
                            {
                                valid = false;
                            }
                        }
                    }
                    else 
                    {
                        // For bindings without rules nothing is re-run; the element's current
                        // validation state is taken as it stands.
                        valid = valid && !Validation.GetHasError(parent);
                    }
                }
            }

            // Validate all the bindings on the children
            foreach (object obj in LogicalTreeHelper.GetChildren(parent))
            {
                if (obj is DependencyObject)
                {
                    DependencyObject child = (DependencyObject)obj;
                    // The recursive call always runs, so children are still validated after an
                    // earlier failure.
                    if (!IsValid(child))
                    {
                        valid = false;
                    }
                }
            }
            return valid;
        }
    }
}
