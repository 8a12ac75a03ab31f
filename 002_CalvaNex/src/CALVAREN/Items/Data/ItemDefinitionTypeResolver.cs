using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CALVAREN.Items.Data
{
    /// <summary>
    /// Class for resolving additional data types that an item definition can have and their custom properties
    /// </summary>
    public static class DefinitionTypeResolver
    {
        //token, type
        private static readonly Dictionary<string, Type> stringToType = new Dictionary<string, Type>()
        {
            {"CALVAREN.Items.Data.ApplyTagData" , typeof(ApplyTagData)},
            {"CALVAREN.Items.Data.AreaHarvestingData" , typeof(AreaHarvestingData)},
            {"CALVAREN.Items.Data.ChargeRestorationData" , typeof(ChargeRestorationData)},
            {"CALVAREN.Items.Data.DamageDealerData" , typeof(DamageDealerData)},
            {"CALVAREN.Items.Data.DamageReceptionData" , typeof(DamageReceptionData)},
            {"CALVAREN.Items.Data.EquipmentDefinition" , typeof(EquipmentDefinition)},
            {"CALVAREN.Items.Data.LootAttractorData" , typeof(LootAttractorData)},
            {"CALVAREN.Items.Data.LootDefinition" , typeof(LootDefinition)},
            {"CALVAREN.Items.Data.PlantDefinition" , typeof(PlantDefinition)},
            {"CALVAREN.Items.Data.UIParamsDefinition" , typeof(UIParamsDefinition)},
            {"CALVAREN.Items.Data.WallDefinition" , typeof(WallDefinition)},
            {"CALVAREN.Items.Data.WorldViewDefinition" , typeof(WorldViewDefinition)},
            {"CALVAREN.Items.Data.YieldOnDestroyData" , typeof(YieldOnDestroyData)},
            {"CALVAREN.Items.Data.DoorDefinition" , typeof(DoorDefinition)},
            {"CALVAREN.Items.Data.DecorationDefinition" , typeof(DecorationDefinition)},
        };
        
       

        /// <summary>
        /// Reverse of stringToType, filled in the static constructor. If two tokens map to the same
        /// type, the last one added wins.
        /// </summary>
        private static readonly Dictionary<Type, string> typeToString = new Dictionary<Type, string>();

        /// <summary>
        /// Populates the dictionaries
        /// </summary>
        static DefinitionTypeResolver()
        {
            // The built-in tokens equal each type's FullName, so they match what GetName's
            // fallback would produce.
            foreach (var pair in stringToType)
            {
                typeToString[pair.Value] = pair.Key;
            }
        }

        /// <summary>
        /// Gets the actual type of the serialized token
        /// </summary>
        /// <param name="type">Serialized token</param>
        /// <returns>The actual type</returns>
        public static Type GetType(string type)
        {
            // Unregistered tokens go to Type.GetType, which returns null for names it cannot
            // resolve; ElementWrapper rejects that null.
            if (!stringToType.ContainsKey(type))
            {
                return Type.GetType(type);
            }

            return stringToType[type];
        }

        /// <summary>
        /// Gets the serialized token of the type
        /// </summary>
        /// <param name="type">The type</param>
        /// <returns>The serialized token</returns>
        public static string GetName(Type type)
        {
            if (!typeToString.ContainsKey(type))
            {
                // An unregistered type is written as its FullName and reads back only if
                // Type.GetType can resolve that name.
                return type.FullName;
            }

            return typeToString[type];
        }


        /// <summary>
        /// adds new type serialization assosiation
        /// </summary>
        /// <param name="key">serialized token</param>
        /// <param name="type">Type to be serialized</param>
        public static void SetType(string key, Type type)
        {
            // Overwrites both directions. A previous token for the same type still resolves
            // through stringToType.
            stringToType[key] = type;
            typeToString[type] = key;
        }
    }
}
