/*
 * At Awake, uses reflection to find instance methods declared on this class that carry
 * FactorySetter, and invokes each one as a parameterless action. The one setter shown installs a
 * new VuforiaBehaviourComponentFactory as the shared BehaviourComponentFactory instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Vuforia
{
    public class ComponentFactoryStarterBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Finds all methods declared on this behaviour that are marked with
        /// the FactorySetter attribute and invokes them to initialize the
        /// internal component factory.
        /// </summary>
        void Awake()
        {
            // Non-public and public declared methods are gathered in two passes and merged, so
            // private setters like the one below are found. DeclaredOnly skips inherited methods.
            List<MethodInfo> methods = GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).ToList();
            methods.AddRange(GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).ToList());

            foreach (MethodInfo mi in methods)
            {
                object[] attributes = mi.GetCustomAttributes(true);
                foreach (Attribute a in attributes)
                {
                    if (a is FactorySetter)
                    {
                        // Binds the method to this instance as an Action, so a setter must take no
                        // arguments and return void.
                        Action setter = Delegate.CreateDelegate(typeof(Action), this, mi) as Action;
                        if (setter != null)
                        {
                            setter.Invoke();
                        }
                    }
                }
            }
        }

        [FactorySetter]
        private void SetBehaviourComponentFactory()
        {
            Debug.Log("Setting BehaviourComponentFactory");
            BehaviourComponentFactory.Instance = new VuforiaBehaviourComponentFactory();
        }
    }
}
