using Newtonsoft.Json;
using System;

namespace Galviren {
    ///<summary>converter funkce dle: https://stackoverflow.com/questions/11361153/writing-json-de-serializer-using-json-net
    /// musel sem zavést, protože Bill.CommandConverter se nechtělo lité datavat, když se neserializovaly i nulovat
    /// hodnoty property - Formaty a CommandValue, takže to kvázi lité deserializovalo, protože se nastavily jen
    /// hodnoty property, které byly v json textu, ale ne ty nulové
    ///</summary>
    /// <remarks>Created 2023-06-26</remarks>
    public class CommandConverter : Newtonsoft.Json.JsonConverter {
        public static readonly CommandConverter Singleton = new CommandConverter();

        public override bool CanConvert(Type t) {
            return t == typeof(CommandDef);
        }

        /// <summary>
        /// Only a JSON object can become a CommandDef; any other token, or text that parses to no
        /// command, reads as null.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer) {
            if (reader.TokenType == JsonToken.Null) return null;
            var jObject = Newtonsoft.Json.Linq.JToken.Load(reader);

            if (jObject.Type == Newtonsoft.Json.Linq.JTokenType.Object) {
                CommandDef commandDef = new CommandDef();
                serializer.Populate(jObject.CreateReader(), commandDef);
                // Command is rebuilt from CommandText, not taken from the JSON; when the text
                // yields several commands, only the first is kept.
                Command[] commands = Bill.GetCommands(commandDef.CommandText);
                if (commands.Length > 0) {
                    commandDef.Command = commands[0];
                    commandDef.ReadCommandValue(commandDef.CommandText);
                    return commandDef;
                }
            }

            return null;
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer) {
            if (untypedValue == null || untypedValue is not CommandDef) {
                writer.WriteNull();
                return;
            } else {
                CommandDef cmu = (CommandDef)untypedValue;
                // The derived text is stored on the caller's own object, so writing mutates it.
                if (string.IsNullOrEmpty(cmu.CommandText)) cmu.CommandText = Bill.GetCmdTextIdent(cmu.command);
                // SerializerLite is used here, so settings of the serializer passed in do not
                // apply.
                BillJsonSetting.SerializerLite.Serialize(writer, cmu);
                return;
            }
        }

        public override bool CanWrite => base.CanWrite;
    }
}
