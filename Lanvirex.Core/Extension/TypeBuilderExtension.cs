/*
 * Builds members of run-time types with Reflection.Emit. A property is made from a private backing
 * field plus IL getter and setter bound to it. An existing attribute instance is turned into a
 * CustomAttributeBuilder for a property or type. The constructor arguments come from the caller
 * and the named properties are read off the instance, so any state an attribute keeps only through
 * its constructor must be passed again in ctorArgs.
 */
using System.Reflection;
using System.Reflection.Emit;

namespace Lanvirex.Core.Extension;

/// <summary>Builds the run-time import/export model types: auto properties and copied attributes.</summary>
public static class TypeBuilderExtension
{
    /// <summary>Adds a public read/write auto property.</summary>
    public static PropertyBuilder AddProperty(this TypeBuilder typeBuilder, string propertyName, Type propertyType)
    {
        // For a property Name, the field is _Name and the accessors are get_Name and set_Name.
        var field = typeBuilder.DefineField("_" + propertyName, propertyType, FieldAttributes.Private);
        var prop = typeBuilder.DefineProperty(propertyName, PropertyAttributes.HasDefault, propertyType, null);
        // SpecialName marks the methods as property accessors; without Virtual they are plain
        // instance methods.
        const MethodAttributes attrs = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig;

        var getter = typeBuilder.DefineMethod("get_" + propertyName, attrs, propertyType, Type.EmptyTypes);
        var il = getter.GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldfld, field);
        il.Emit(OpCodes.Ret);

        var setter = typeBuilder.DefineMethod("set_" + propertyName, attrs, null, [propertyType]);
        il = setter.GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldarg_1);
        il.Emit(OpCodes.Stfld, field);
        il.Emit(OpCodes.Ret);

        // Without this binding, reflection would see the property with no getter or setter.
        prop.SetGetMethod(getter);
        prop.SetSetMethod(setter);
        return prop;
    }

    /// <summary>Puts a copy of the attribute on the property: built with the given constructor, then its settable properties copied.</summary>
    public static void SetCustomAttribute<T>(this PropertyBuilder builder, Type[] ctorParamTypes, object[] ctorArgs, T attribute) where T : Attribute =>
        builder.SetCustomAttribute(Copy(ctorParamTypes, ctorArgs, attribute));

    /// <summary>Puts a copy of the attribute on the type.</summary>
    public static void SetCustomAttribute<T>(this TypeBuilder builder, Type[] ctorParamTypes, object[] ctorArgs, T attribute) where T : Attribute =>
        builder.SetCustomAttribute(Copy(ctorParamTypes, ctorArgs, attribute));

    private static CustomAttributeBuilder Copy(Type[] ctorParamTypes, object[] ctorArgs, Attribute attribute)
    {
        var type = attribute.GetType();
        // The constructor is picked by exact parameter types, and ctorArgs must match them in
        // count and order.
        var ctor = type.GetConstructor(ctorParamTypes) ?? throw new ArgumentException($"{type.Name} has no such constructor");
        // A property is copied only if it is public, readable, has a public setter, has no index,
        // has a type allowed below, and has a non-null current value; Attribute.TypeId has no
        // setter and so is skipped.
        var props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.SetMethod?.IsPublic == true && p.GetIndexParameters().Length == 0 && IsAttributeValueType(p.PropertyType))
            .Select(p => (p, v: p.GetValue(attribute))).Where(u => u.v != null).ToList();
        return new CustomAttributeBuilder(ctor, ctorArgs, props.Select(u => u.p).ToArray(), props.Select(u => u.v).ToArray());
    }

    /// <summary>
    /// Allows primitives, enums, string, Type, object and one-dimensional arrays of these as the
    /// types of properties to copy.
    /// </summary>
    private static bool IsAttributeValueType(Type t) =>
        t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Type) || t == typeof(object) || (t.IsArray && t.GetArrayRank() == 1 && IsAttributeValueType(t.GetElementType()));
}
