using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace SolvoTra.Core.Data
{
    /// <summary>
    /// Lets the BinaryFormatter make only the types that .partial and .model files hold: those of
    /// the project's own assemblies, primitives and strings, the generic collections and comparers
    /// they use, and RectangleF. Any other type is refused with a SerializationException.
    /// </summary>
    public sealed class DocumentBinder : SerializationBinder
    {
        static readonly string[] OwnAssemblies = { "SolvoTra.Core", "SolvoTra.Managed", "REV.Wrappers" };
        static readonly string[] Assemblies = OwnAssemblies.Concat(new[] { "mscorlib", "System.Drawing" }).ToArray();
        static readonly string[] PlainTypes =
        {
            "System.Collections.Generic.List`1", "System.Collections.Generic.Dictionary`2",
            "System.Collections.Generic.KeyValuePair`2", "System.Collections.Generic.GenericEqualityComparer`1",
            "System.Collections.Generic.ObjectEqualityComparer`1", "System.Collections.Generic.EnumEqualityComparer`1",
            "System.Drawing.RectangleF"
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Only the assemblies above are loaded, for the type and for its generic arguments.
            var type = Type.GetType(typeName + ", " + assemblyName, name => Assemblies.Contains(name.Name) ? Assembly.Load(name) : null, null);
            if (type == null || !IsAllowed(type))
                throw new SerializationException("The file holds the type " + typeName + ", which a document does not hold.");
            return type;
        }

        static bool IsAllowed(Type type)
        {
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            if (type.IsGenericType)
                return PlainTypes.Contains(type.GetGenericTypeDefinition().FullName) && type.GetGenericArguments().All(IsAllowed);
            return type.IsPrimitive || type == typeof(string) || PlainTypes.Contains(type.FullName) || OwnAssemblies.Contains(type.Assembly.GetName().Name);
        }
    }
}
