/*
 * Holds one typed attribute value. Each constructor sets ValueType to match the one field it
 * fills, and the other fields keep their defaults, so readers should check ValueType before
 * picking a field.
 */
using System;
using System.Drawing;

namespace telnevel {
    public class NoteAttrValue {
        public NoteAttributeType ValueType;
        /// <summary>
        /// This field stays empty rather than null unless the string constructor is given null.
        /// </summary>
        public string StringValue = string.Empty;
        public int IntValue;
        public float FloatValue;
        public Color ColorValue = Color.Empty;
        public Font FontValue;
        public bool BoolValue;

        public NoteAttrValue(bool value) {
            ValueType = NoteAttributeType.Bool;
            BoolValue = value;
        }

        public NoteAttrValue(int value) {
            ValueType = NoteAttributeType.Integer;
            IntValue = value;
        }

        public NoteAttrValue(float value) {
            ValueType = NoteAttributeType.Float;
            FloatValue = value;
        }

        public NoteAttrValue(Color value) {
            ValueType = NoteAttributeType.Color;
            ColorValue = value;
        }

        public NoteAttrValue(string value) {
            ValueType = NoteAttributeType.String;
            StringValue = value;
        }

        public NoteAttrValue(Font value) {
            ValueType = NoteAttributeType.Font;
            FontValue = value;
        }

    }
}
