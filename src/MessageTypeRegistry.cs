/*
 * Maps message names to CLR types. Types are registered directly, or come from the configuration's
 * TypesToRegister and AssembliesToRegister lists, which the TypeDetection extensions fill. Find
 * checks known types first and then scans the registered assemblies. Every type found by a looser
 * match is stored under its full name, so a later lookup by simple name is answered from the
 * dictionary instead of an assembly scan.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace MessageHandler.Runtime.AtomicProcessing;

public class MessageTypeRegistry
{
    /// <summary>
    /// Keyed by full name only, so the simple-name step in Find must scan every entry.
    /// </summary>
    private ConcurrentDictionary<string,Type> _types=new ConcurrentDictionary<string, Type>();
    private ConcurrentBag<Assembly> _assemblies=new ConcurrentBag<Assembly>();

    public MessageTypeRegistry()
    {
    }
    
    public MessageTypeRegistry(AtomicProcessingPipelineConfiguration configuration)
    {
        foreach (var messageType in configuration.Settings.GetOrCreate<TypesToRegister>())
        {
            RegisterType(messageType);
        }
        
        foreach (var assembly in configuration.Settings.GetOrCreate<AssembliesToRegister>())
        {
            RegisterAssembly(assembly);
        }
    }
    
    public void RegisterType(Type type)
    {
        // Adds or replaces by full name; for example, registering a second type named A.B.Order
        // makes Find("A.B.Order") return the second one.
        _types.AddOrUpdate(type.FullName!, type, (s, o) => type);
    }

    public void RegisterAssembly(Assembly assembly)
    {
        // ConcurrentBag is unordered, so when several assemblies export a match, the one Find
        // picks is not tied to registration order.
        _assemblies.Add(assembly);
    }
    
    /// <summary>
    /// Lookup order: exact full name, then simple name among registered types, then the
    /// non-dynamic assemblies by simple or full name, then by full-name substring.
    /// </summary>
    public Type? Find(string typeName)
    {
        if (_types.TryGetValue(typeName, out var type))
        {
            return type;
        }
        
        // Matches simple names; for example, Find("Order") returns a registered A.B.Order, and if
        // several registered types share that name, the first one enumerated wins.
        foreach (var p in _types)
        {
            if (p.Value.Name == typeName)
            {
                type = p.Value;
                RegisterType(type);
                break;
            }
        }
        
        if (type == null)
        {
            foreach (var assembly in _assemblies)
            {
                // Exported types of a dynamic assembly cannot be listed, so such assemblies are
                // skipped.
                if (assembly.IsDynamic)
                    continue;
                
                // Takes the first exported type with that simple or full name; another type of the
                // same name elsewhere is never chosen.
                type = assembly.ExportedTypes.FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
                if (type != null)
                {
                    RegisterType(type);
                    break;
                }
            }
        }
        
        if (type == null)
        {
            foreach (var assembly in _assemblies)
            {
                if (assembly.IsDynamic)
                    continue;
                
                // Last resort: any full name containing the text. For example, "Orders.Placed"
                // matches A.Orders.PlacedV2, which is then cached under its own full name, not
                // under the searched text.
                type = assembly.ExportedTypes.FirstOrDefault(t => t.FullName!.Contains(typeName));
                if (type != null)
                {
                    RegisterType(type);
                    break;
                }
            }
        }
        
        // Null when no step matched; failed names are not remembered, so each repeated miss
        // rescans every assembly.
        return type;
    }

}

internal class TypesToRegister : List<Type>
{
    
}

internal class AssembliesToRegister : List<Assembly>
{
    
}
