/*
 * Converts between the column model and transport forms. WriteToBinaryFile serializes any object
 * with Binaron into a base64 string, and ReadFromBase64Data reverses it. They register
 * SharePointColumnProvider and SharePointColumnFactory respectively so column subclasses inside a
 * schema come back as the same subclasses. The Process methods run opposite to
 * GetColumnDefinition: each takes a Microsoft Graph ColumnDefinition, throws InvalidDataException
 * if its type facet is missing, and copies it into the matching local column type, turning null
 * flags into false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Binaron.Serializer;
using Binaron.Serializer.CustomObject;
using Microsoft.Graph;
using static Binaron.Serializer.BinaronConvert;
using static Binaron.Serializer.DeserializerOptions;

namespace CYRAREX.Shared
{
    public static class Helpers
    {
        /// <summary>
        /// Despite the name, nothing touches disk: the object is serialized into memory and
        /// returned as base64, with null properties left out of the output.
        /// </summary>
        public static string WriteToBinaryFile<T>(T objectToWrite)
        {
            using (Stream stream = new MemoryStream())
            {
                SerializerOptions serializerOptions = new SerializerOptions()
                {
                    SkipNullValues = true
                };
                serializerOptions.CustomObjectIdentifierProviders.Add(new SharePointColumnProvider());
                Serialize(objectToWrite, stream, serializerOptions);
                // Serialize leaves the position at the end; rewinding to 0 is needed or ReadBytes
                // would return no bytes. The int cast loses nothing because a MemoryStream's
                // length fits in an int.
                stream.Position = 0;
                var reader = new BinaryReader(stream);
                var base64bytes = Convert.ToBase64String(reader.ReadBytes((int)stream.Length));

                return base64bytes;
            }
        }

        /// <summary>
        /// Expects a string produced by WriteToBinaryFile for the same T; text that is not valid
        /// base64 makes Convert.FromBase64String throw FormatException.
        /// </summary>
        public static T ReadFromBase64Data<T>(string info)
        {
            var mem = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(mem);
            // BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix, so the stream
            // holds exactly the decoded data; flushing and rewinding lets Deserialize read it from
            // the start.
            bw.Write(Convert.FromBase64String(info));
            bw.Flush();
            mem.Position = 0;
            DeserializerOptions deserializerOptions = new DeserializerOptions();
            // Maps the type-name identifiers written by the provider back to the column
            // subclasses.
            deserializerOptions.CustomObjectFactories.Add(new SharePointColumnFactory());
            T objectToRead = Deserialize<T>(mem, deserializerOptions);

            return objectToRead;
        }

        /// <summary>
        /// Expects column.Text to be set; a null Text throws NullReferenceException on first
        /// access. Missing counts fall back to one editing line and MaxLength 255, so Text with
        /// LinesForEditing 6 and no MaxLength becomes 6 and 255. TextType is copied as is, so a
        /// null from Graph replaces the "Plain" default.
        /// </summary>
        public static SingleLineOfText ProcessTextColumn(ColumnDefinition column)
        {
            SingleLineOfText col = new SingleLineOfText()
            {
                AllowMultipleLines = column.Text.AllowMultipleLines ?? false,
                AppendChangesToExistingText = column.Text.AppendChangesToExistingText ?? false,
                Description = column.Description,
                DisplayName = column.DisplayName,
                EnforceUniqueValues = column.EnforceUniqueValues ?? false,
                LinesForEditing = column.Text.LinesForEditing.HasValue ? column.Text.LinesForEditing.Value : 1,
                MaxLength = column.Text.MaxLength ?? 255,
                Name = column.Name,
                ReadOnly = column.ReadOnly ?? false,
                TextType = column.Text.TextType,
                Required = column.Required ?? false,
                Indexed = column.Indexed ?? false
            };

            return col;
        }

        /// <summary>
        /// Missing LinesForEditing becomes 1 and missing MaxLength becomes 255 here, because the
        /// initializer assigns both.
        /// </summary>
        public static MultipleLinesOfText ProcessMultiLineColumn(ColumnDefinition column)
        {
            if (column.Text == null) throw new InvalidDataException("The passed column was not a multiline text column");

            MultipleLinesOfText col = new MultipleLinesOfText()
            {
                AllowMultipleLines = column.Text.AllowMultipleLines ?? false,
                AppendChangesToExistingText = column.Text.AppendChangesToExistingText ?? false,
                Description = column.Description,
                DisplayName = column.DisplayName,
                EnforceUniqueValues = column.EnforceUniqueValues ?? false,
                LinesForEditing = column.Text.LinesForEditing.HasValue ? column.Text.LinesForEditing.Value : 1,
                MaxLength = column.Text.MaxLength ?? 255,
                Name = column.Name,
                ReadOnly = column.ReadOnly ?? false,
                TextType = column.Text.TextType,
                Required = column.Required ?? false,
                Indexed = column.Indexed ?? false
            };

            return col;
        }

        /// <summary>
        /// Null bounds become Double.MaxValue and Double.MinValue, the same range Number(string)
        /// sets, so a column with no limits maps to the full finite range.
        /// </summary>
        public static Number ProcessNumberColumn(ColumnDefinition column)
        {
            if (column.Number == null) throw new InvalidDataException("The passed Column is not a number column");
            Number col = new Number()
            {
                DisplayAs = column.Number.DisplayAs,
                DecimalPlaces = column.Number.DecimalPlaces,
                Description = column.Description,
                DisplayName = column.DisplayName,
                EnforceUniqueValues = column.EnforceUniqueValues ?? false,
                Hidden = column.Hidden ?? false,
                Maximum = column.Number.Maximum ?? Double.MaxValue,
                Minimum = column.Number.Minimum ?? Double.MinValue,
                Name = column.Name,
                ReadOnly = column.ReadOnly ?? false,
                Required = column.Required ?? false,
                Indexed = column.Indexed ?? false
            };
            return col;
        }

        /// <summary>
        /// Only AllowMultipleSelection gets a default (false); DisplayAs and ChooseFromType are
        /// copied as is and may be null.
        /// </summary>
        public static PersonOrGroup ProcessPersonOrGroupColumn(ColumnDefinition column)
        {
            if (column.PersonOrGroup == null) throw new InvalidDataException("The passed Column is not a PersonOrGroup Column");
            
            PersonOrGroup col = new PersonOrGroup()
            {
                AllowMultipleSelection = column.PersonOrGroup.AllowMultipleSelection ?? false,
                DisplayAs = column.PersonOrGroup.DisplayAs,
                ChooseFromType = column.PersonOrGroup.ChooseFromType,
                ColumnGroup = column.ColumnGroup,
                Description = column.Description,
                DisplayName = column.DisplayName,
                EnforceUniqueValues = column.EnforceUniqueValues ?? false,
                Hidden = column.Hidden ?? false,
                Name = column.Name,
                ReadOnly = column.ReadOnly ?? false,
                Required = column.Required ?? false,
                Indexed = column.Indexed ?? false
            };

            return col;
        }

        /// <summary>
        /// DisplayAs and Format come from the DateTime facet; the other fields follow the same
        /// null-to-false pattern.
        /// </summary>
        public static DateAndTime ProcessDateandTimeColumn(ColumnDefinition column)
        {
            if (column.DateTime == null) throw new InvalidDataException("The passed column is not a DateTime Column.");
            
            DateAndTime col = new DateAndTime()
            {
                DisplayAs = column.DateTime.DisplayAs,
                ColumnGroup = column.ColumnGroup,
                Description = column.Description,
                EnforceUniqueValues = column.EnforceUniqueValues ?? false,
                Format = column.DateTime.Format,
                Hidden = column.Hidden ?? false,
                Indexed = column.Indexed ?? false,
                DisplayName = column.DisplayName,
                Name = column.Name,
                ReadOnly = column.ReadOnly ?? false,
                Required = column.Required ?? false
            };

            return col;
        }

        /// <summary>
        /// Boolean here is this namespace's column class; BooleanColumn has no settings to copy, so
        /// only the shared fields are mapped.
        /// </summary>
        public static Boolean ProcessBooleanColumn(ColumnDefinition column)
        {
            if (column.Boolean == null) throw new InvalidDataException("The passed Column is not a Boolean Column.");
            
            Boolean col = new Boolean
            {
                ColumnGroup = column.ColumnGroup,
                Description = column.Description,
                DisplayName = column.DisplayName,
                EnforceUniqueValues = column.EnforceUniqueValues ?? false,
                Hidden = column.Hidden ?? false,
                Indexed = column.Indexed ?? false,
                Name = column.Name,
                ReadOnly = column.ReadOnly ?? false,
                Required = column.Required ?? false
            };

            return col;
        }

        /// <summary>
        /// Choices takes the Graph object's list reference rather than a copy, and stays null if
        /// Graph sent none.
        /// </summary>
        public static Choice ProcessChoiceColumn(ColumnDefinition column)
        {
            if (column.Choice == null) throw new InvalidDataException("The passed Column is not a choice column");

            Choice col = new Choice()
            {
                AllowTextEntry = column.Choice.AllowTextEntry ?? false,
                DisplayAs = column.Choice.DisplayAs,
                Choices = column.Choice.Choices,
                ColumnGroup = column.ColumnGroup,
                Description = column.Description,
                DisplayName = column.DisplayName,
                EnforceUniqueValues = column.EnforceUniqueValues ?? false,
                Hidden = column.Hidden ?? false,
                Indexed = column.Indexed ?? false,
                Name = column.Name,
                ReadOnly = column.ReadOnly ?? false,
                Required = column.Required ?? false
            };

            return col;
        }

        /// <summary>
        /// The Graph ColumnName is stored as LookupColumnName, alongside ListId and
        /// PrimaryLookupColumnId taken unchanged from the Lookup facet.
        /// </summary>
        public static Lookup ProcessLookupColumn(ColumnDefinition column)
        {
            if (column.Lookup == null) throw new InvalidDataException("The passed column is not a lookup column");

            Lookup col = new Lookup()
            {
                ColumnGroup = column.ColumnGroup,
                Description = column.Description,
                DisplayName = column.DisplayName,
                EnforceUniqueValues = column.EnforceUniqueValues ?? false,
                Hidden = column.Hidden ?? false,
                Indexed = column.Indexed ?? false,
                Name = column.Name,
                ReadOnly = column.ReadOnly ?? false,
                Required = column.Required ?? false,
                ListId = column.Lookup.ListId,
                PrimaryLookupColumnId = column.Lookup.PrimaryLookupColumnId,
                LookupColumnName = column.Lookup.ColumnName
            };

            return col;
        }

    }
}
