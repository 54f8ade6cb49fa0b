using System;

using QuaraVio.Core;


/// <summary>
///   Replaces the old assembly name in a serialized definition with the new one.
/// </summary>
public class FixAssemblyType
{
    private const string assemblyToReplace = "QuaraVio.NitroChimpWTCore,";
    private const string newAssembly = "Assembly-CSharp,";
    
    public static string FixDefinitionAssembly(string serializedDefinition)
    {
        // The trailing comma limits the match to the assembly part of a type name; null input
        // throws.
        return serializedDefinition.Replace(assemblyToReplace, newAssembly);
    }
}
