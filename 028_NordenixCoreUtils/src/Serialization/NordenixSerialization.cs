/*
 * Loads binary-serialized objects through SerializationHelper, passing a SerializationBinder that
 * maps serialized type names to runtime types. BaseSerializationBinder takes the last
 * dot-separated segment of a type name and looks it up in one of two dictionaries, choosing the
 * dictionary by whether the name contains a comma; names it cannot match go to Type.GetType.
 * Subclasses fill the dictionaries by overriding ConfigureSerializableTypes, which the base
 * constructor calls. NordenixSerialization keeps one binder for all of its loads and uses
 * BaseSerializationBinder when none is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.CoreUtils.Serialization
{
    public class BaseSerializationBinder : SerializationBinder
    {
        Dictionary<string, Type> _serializableTypes;
        Dictionary<string, Type> _serializableListTypes;

        public BaseSerializationBinder()
        {
            // The virtual call runs before any derived constructor body, so an override must not
            // depend on fields that a derived constructor sets.
            ConfigureSerializableTypes();
        }
        /// <summary>
        /// Virtual class for configuring which classes are serializable.  
        /// </summary>
        protected virtual void ConfigureSerializableTypes()
        {
            _serializableTypes = new Dictionary<string, Type>
            {
            };

            _serializableListTypes = new Dictionary<string, Type>
            {
            };
        }





        public override Type BindToType(string assemblyName, string typeName)
        {
            // Example: "Ns.Foo" has no comma, so "Foo" is looked up in _serializableTypes.
            // "System.Collections.Generic.List`1[[Ns.Bar, Asm]]" splits at the first comma into
            // "System.Collections.Generic.List`1[[Ns.Bar", whose last segment "Bar" is looked up
            // in _serializableListTypes.
            var typeParts = typeName.Split(',');
            if (typeParts.Length == 1)
            {
                //If NetArrayList then this is an array list written by .NET, meaning the contents are
                //the default types, so they should be found in the first type!
                var name = typeName.Split('.');
                var testName = name[name.Length - 1];
                if (_serializableTypes.ContainsKey(testName))
                    return _serializableTypes[testName];
            }
            else
            {
                var name = typeParts[0].Split('.');
                var testName = name[name.Length - 1];
                if (_serializableListTypes.ContainsKey(testName))
                    return _serializableListTypes[testName];
            }

            // Unmatched names fall back to Type.GetType on the full, unsplit name.
            return Type.GetType(typeName);
        }

    }



    public class NordenixSerialization
    {
        private SerializationBinder _binder;
        public NordenixSerialization(SerializationBinder binder = null)
        {
            _binder = binder ?? new BaseSerializationBinder();
        }


        public T LoadBinary<T>(String loadPath)
        {
            return SerializationHelper.LoadBinary<T>(loadPath, _binder);
        }
        public T LoadFromStream<T>(FileStream fileStream)
        {
            return SerializationHelper.LoadFromStream<T>(fileStream, _binder);
        }
    }
}
