/*
 * Defines named, typed configuration variables. A CVar validates its name and description and sets
 * its write-once name, default and type. It then registers itself in the process-wide
 * CVarRegistry, which refuses duplicate names. Values change only through ForceUpdate, which uses
 * CVarTypeMap to check that the new value's runtime type maps to the variable's CVarType.
 * CVar<TValue> wraps an untyped CVar, casts values on the way out, and unregisters it from its
 * finalizer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Openlabs.Mgcxm.Internal;

namespace SolneZo.Core.Variables
{
    public sealed class CVar : ICVar, IDisposable
    {
        // Implementations
        public string Name
        {
            get => _name;
            private set
            {
                // Once a name is set, later writes are ignored; a null name throws
                // NullReferenceException on Length, and a name of 31 or more characters throws.
                if(!string.IsNullOrEmpty(_name)) return;
                if (value.Length > 30)
                    throw new InvalidDataException("Cannot set the name of a ConVar with a string more than 30 characters");
                _name = value;
            }
        }

        public string Description
        {
            get => _description;
            private set
            {
                // An unchanged value is ignored before the length check, so a null description
                // stays null without throwing; a non-null one longer than 100 characters throws.
                if(value == _description) return;
                if (value.Length > 100)
                    throw new InvalidDataException("Cannot set the description of a ConVar with a string more than 100 characters");
                _description = value;
            }
        }

        public object DefaultValue
        {
            get => _defaultValue;
            private set
            {
                // Only a null field accepts a value, and the constructor is the only caller, so
                // the default is fixed at construction.
                if (_defaultValue != null) return;
                _defaultValue = value;
            }
        }

        public CVarType Type
        {
            get => _type;
            private set
            {
                // Accepts a value only while still Invalid, and passing Invalid leaves it Invalid.
                if (_type != CVarType.Invalid) return;
                _type = value;
            }
        }

        // Private Members
        private string _name = null;
        private string _description = null;
        private object _current = null;
        private object _defaultValue = null;
        private CVarType _type = CVarType.Invalid;
        
        internal static LoggerSink LogSink = new LoggerSink("CVar");
        
        // Constructors
        public CVar(CVarType type, string name, string description = "", object defaultValue = null)
        {
            Name = name;
            Description = description;
            DefaultValue = defaultValue;
            _current = defaultValue;
            Type = type;
            
            // Registration comes last, so a name or description that throws leaves nothing
            // registered. A duplicate name is only logged, and the object still works while
            // unregistered.
            CVarRegistry.RegisterVariable(this);
        }
        
        // Class members
        public void ForceUpdate(object value)
        {
            // Example: on an Int variable, ForceUpdate(5L) maps to Long, so it is rejected and the
            // old value is kept. Unmapped types map to Object, so an Object variable takes a
            // DateTime but not an int. A null value throws at GetType.
            var type = CVarTypeMap.GetCVarType(value.GetType());
            if (Type != type)
            {
                LogSink.Error($"Could not update the value of {ToString()}. The type was not the same. Given type = {type}, Expected type = {Type}");
                return;
            }
            
            _current = value;
        }
        
        public object GetValue() => _current;
        
        public override string ToString() => $"CVar({Name})";
        
        public void Dispose() => CVarRegistry.UnregisterVariable(this);
    }

    public static class CVarRegistry
    {
        private static List<CVar> _allVariables = new List<CVar>();
        
        /// <summary>
        /// Synchronized on a static method locks on the CVarRegistry type, so registration and
        /// removal do not interleave.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal static void RegisterVariable(CVar var)
        {
            if (_allVariables.Any(x => x.Name == var.Name))
            {
                CVar.LogSink.Error($"Cannot add {var.ToString()}. There is already a CVar with that name!");
                return;
            }
            
            _allVariables.Add(var);
        }

        /// <summary>
        /// The check is by name, but removal is by reference, so disposing a rejected duplicate
        /// leaves the registered one in place. Both lock the registry, since finalizers unregister
        /// on their own thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal static void UnregisterVariable(CVar var)
        {
            if (!_allVariables.Any(x => x.Name == var.Name))
            {
                CVar.LogSink.Error($"Cannot remove {var.ToString()}. There is no CVar with that name!");
                return;
            }
            
            _allVariables.Remove(var);
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers see later registrations.
        /// </summary>
        public static IReadOnlyList<CVar> GetAllVariables() => _allVariables;
    }
    
    internal static class CVarTypeMap
    {
        /// <summary>
        /// Invalid maps to None, so typeof(None) resolves back to Invalid. Both lookups scan the
        /// entries linearly and fall back to object or Object with a logged error.
        /// </summary>
        private static Dictionary<CVarType, Type> _typeToObjectTypeMap = new Dictionary<CVarType, Type>()
        {
            {CVarType.Invalid, typeof(None)},
            {CVarType.Float, typeof(float)},
            {CVarType.Double, typeof(double)},
            {CVarType.Ushort, typeof(ushort)},
            {CVarType.Short, typeof(short)},
            {CVarType.Uint, typeof(uint)},
            {CVarType.Int, typeof(int)},
            {CVarType.Ulong, typeof(ulong)},
            {CVarType.Long, typeof(long)},
            {CVarType.Byte, typeof(byte)},
            {CVarType.String, typeof(string)},
            {CVarType.Bool, typeof(bool)},
            {CVarType.Object, typeof(object)}
        };

        public static Type GetCVarType(CVarType cVarType)
        {
            foreach (var keyValuePair in _typeToObjectTypeMap)
                if (keyValuePair.Key == cVarType) return keyValuePair.Value;
            
            CVar.LogSink.Error($"CVar object type {cVarType} could not be mapped. Returning {typeof(object).FullName} as default.");
            return typeof(object);
        }
        
        public static CVarType GetCVarType(Type objectType)
        {
            foreach (var keyValuePair in _typeToObjectTypeMap)
                if (keyValuePair.Value == objectType) return keyValuePair.Key;
            
            CVar.LogSink.Error($"CVar type {objectType.FullName} could not be mapped. Returning {CVarType.Object} as default.");
            return CVarType.Object;
        }
    }
    
    public sealed class CVar<TValue> : ICVar<TValue>
    {
        private CVar _internalCVar;

        public string Name => _internalCVar.Name;

        public string Description => _internalCVar.Description;

        public TValue DefaultValue => (TValue) _internalCVar.DefaultValue;

        public CVar(string name, string description = "", TValue defaultValue = default)
        {
            // An unmapped TValue registers as Object. With TValue set to object, ForceUpdate(5) is
            // rejected, because the boxed int's runtime type maps to Int.
            _internalCVar = new CVar(CVarTypeMap.GetCVarType(typeof(TValue)), name, description, defaultValue);
        }

        /// <summary>
        /// The finalizer unregisters the variable, so it stays registered until the garbage
        /// collector runs. A constructor that threw leaves nothing to unregister.
        /// </summary>
        ~CVar()
        {
            _internalCVar?.Dispose();
        }

        public void ForceUpdate(TValue value) => _internalCVar.ForceUpdate(value);

        public TValue GetValue() => (TValue) _internalCVar.GetValue();

        public override string ToString() => $"CVar({Name})";
    }
}
