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

    [AttributeUsage(AttributeTargets.Field)]
    public class StructuresFieldAttribute : Attribute
    {
        public StructuresFieldAttribute(string attributeName) { AttributeName = attributeName; }
        public string AttributeName { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SecondaryTypeAttribute : Attribute
    {
        public SecondaryTypeAttribute(ConnectionBase.SecondaryType type) { Type = type; }
        public ConnectionBase.SecondaryType Type { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AutoDirectionTypeAttribute : Attribute
    {
        public AutoDirectionTypeAttribute(AutoDirectionTypeEnum type) { Type = type; }
        public AutoDirectionTypeEnum Type { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PositionTypeAttribute : Attribute
    {
        public PositionTypeAttribute(PositionTypeEnum type) { Type = type; }
        public PositionTypeEnum Type { get; }
    }

    // A connection plug-in. The host sets its primary and secondaries and the connection's work plane, then calls Run().
    public abstract class ConnectionBase
    {
        public enum SecondaryType { SECONDARYTYPE_ZERO, SECONDARYTYPE_ONE, SECONDARYTYPE_TWO, SECONDARYTYPE_MULTIPLE }

        public Identifier Primary { get; set; } = new Identifier();
        public List<Identifier> Secondaries { get; set; } = new List<Identifier>();
        public string Code { get; set; } = string.Empty;

        public abstract bool Run();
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
