/*
 * Holds the use and interact prompt localized strings. The string definition stores each prompt as
 * tableGuid|keyId, joins the two with a dot, and leaves a half empty when its prompt is unset.
 * GetStringDefinition writes this format and ConfigureFromStringDefinition reads it back.
 */
using MFAttributes;
using CALVAREN.Items.Data;
using Moonfrost.Serialization;
using Newtonsoft.Json;
using System;
using System.Text;
using UnityEngine;

namespace Moonfrost.Items.Data
{
    [Serializable]
    public class ClientUIParamsDefinition : UIParamsDefinition
    {
        [JsonConverter(typeof(LocalizedStringReferenceConverter))]
        public UnityEngine.Localization.LocalizedString UseActionPrompt;
        [JsonConverter(typeof(LocalizedStringReferenceConverter))]
        public UnityEngine.Localization.LocalizedString InteractActionPrompt;

        /// <summary>
        /// The variation must be a ClientUIParamsDefinition, or reading its prompts throws.
        /// </summary>
        public override void Apply(ICustomItemProperty variation)
        {
            base.Apply(variation);
            ClientUIParamsDefinition uiParams = variation as ClientUIParamsDefinition;

            UseActionPrompt = uiParams.UseActionPrompt;
            InteractActionPrompt = uiParams.InteractActionPrompt;
        }

        public override void ConfigureFromStringDefinition(string definition)
        {
            // An empty definition leaves both prompts unchanged.
            if (string.IsNullOrEmpty(definition))
            {
                return;
            }

            string[] splitString = definition.Split('.');

            // An empty half leaves that prompt as it was rather than clearing it. For a table GUID
            // followed by |42 and a trailing dot, the use prompt points at key 42 in that table
            // and the interact prompt is untouched. A malformed GUID or key throws a
            // FormatException.
            if (!string.IsNullOrEmpty(splitString[0]))
            {
                string[] useActionIdentifyers = splitString[0].Split('|');
                UseActionPrompt = new UnityEngine.Localization.LocalizedString(new Guid(useActionIdentifyers[0]), long.Parse(useActionIdentifyers[1]));
            }

            if (!string.IsNullOrEmpty(splitString[1]))
            {
                string[] interactActionIdentifyers = splitString[1].Split('|');
                InteractActionPrompt = new UnityEngine.Localization.LocalizedString(new Guid(interactActionIdentifyers[0]), long.Parse(interactActionIdentifyers[1]));
            }
        }

        public override string GetStringDefinition()
        {
            StringBuilder stringBuilder = new StringBuilder();

            // Prompts
            if (UseActionPrompt != null)
            {
                stringBuilder.Append(UseActionPrompt.TableReference.TableCollectionNameGuid.ToString());
                stringBuilder.Append('|');
                stringBuilder.Append(UseActionPrompt.TableEntryReference.KeyId);
            }
            // The dot is always written, so the reading side finds two parts even when both
            // prompts are unset.
            stringBuilder.Append('.');
            if (InteractActionPrompt != null)
            {
                stringBuilder.Append(InteractActionPrompt.TableReference.TableCollectionNameGuid.ToString());
                stringBuilder.Append('|');
                stringBuilder.Append(InteractActionPrompt.TableEntryReference.KeyId);
            }

            return stringBuilder.ToString();
        }
    }
}
