// Stand-in for the JsonIgnore attribute of the LitJson library, which the LitJson package served here
// lacks: it marks a field the JSON serializer leaves out. The state models serialize with the engine's
// rules, which leave dictionaries out anyway.
using System;

namespace LitJson
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class JsonIgnoreAttribute : Attribute { }
}
