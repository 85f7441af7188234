// Stand-in for Tekla Structures' Tekla.Structures.Plugins: the attributes and base classes that plug-ins derive from.
using System;
using System.Collections.Generic;

namespace Tekla.Structures.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public PluginAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginUserInterfaceAttribute : Attribute
    {
        public PluginUserInterfaceAttribute(string description) { Description = description; }
        public string Description { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class InputObjectDependencyAttribute : Attribute
    {
        public InputObjectDependencyAttribute(PluginBase.InputObjectDependency type) { Type = type; }
        public PluginBase.InputObjectDependency Type { get; }
    }

    public abstract class PluginBase
    {
        public enum InputObjectDependency { INDEPENDENT, DEPENDENT, NOT_DEPENDENT, GEOMETRY_DEPENDENT }

        public class InputDefinition
        {
            public InputDefinition(object input) { Input = input; }
            public object Input { get; }
        }

        public abstract List<InputDefinition> DefineInput();

        public abstract bool Run(List<InputDefinition> input);
    }
}
