// Stand-in for the IoC library (strange): the injection attributes, declared in the global namespace
// as the scripts use them without a using.
using System;

/// <summary>Marks a property to be filled by the injection binder; a name picks a named binding.</summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
public class InjectAttribute : Attribute
{
	public InjectAttribute() { }
	public InjectAttribute(object name) { this.name = name; }
	public object name { get; set; }
}

/// <summary>Marks a method the binder calls once all injections of the instance are done.</summary>
[AttributeUsage(AttributeTargets.Method, Inherited = true)]
public class PostConstructAttribute : Attribute { }
