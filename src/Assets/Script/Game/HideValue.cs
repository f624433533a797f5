/*
 * Stores an int XOR-ed with a random mask and converts to and from int implicitly, so callers use
 * it as a plain number. The JSON converter writes and reads the plain value, so save files never
 * hold the mask.
 */
using System;
using Newtonsoft.Json;

/// <summary>
/// 隐藏数值: an int kept XOR-masked in memory against memory editors; reads and writes as a plain int.
/// </summary>
[Serializable]
[JsonConverter(typeof(HideValue.Converter))]
public struct HideValue
{
    /// <summary>
    /// The mask is drawn once per run and is at least 1. Saves don't depend on it, because the
    /// converter writes plain ints.
    /// </summary>
    private static readonly int mask = new Random().Next(1, int.MaxValue);

    private int hidden;
    private int key;

    private int Value
    {
        get { return hidden ^ key; }
    }

    public HideValue(int value)
    {
        // Each value copies the mask as its key. A default HideValue has both fields at 0, so it
        // reads as 0.
        key = mask;
        hidden = value ^ key;
    }

    public static implicit operator HideValue(int value)
    {
        return new HideValue(value);
    }

    public static implicit operator int(HideValue hv)
    {
        return hv.Value;
    }

    public override string ToString()
    {
        return Value.ToString();
    }

    private class Converter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(HideValue);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return new HideValue(Convert.ToInt32(reader.Value));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((HideValue)value).Value);
        }
    }
}
