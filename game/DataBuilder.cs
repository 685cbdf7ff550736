/*
 * Serializes Data.Root and its nested Data.GameData as protobuf messages by implementing
 * protobuf-net's TypeModel directly. GetKeyImpl maps a type to a key, and Serialize and
 * Deserialize switch on that key to reach the per-type Write and Read methods. Root carries its
 * GameData as a length-prefixed sub-message in field 1. GameData carries a string key in field 1
 * and five repeated fields of bytes or strings. When reading into an existing object, repeated
 * fields are appended to its arrays.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

public sealed class DataBuilder : TypeModel {
    /// <summary>
    /// The key is the type's index in knownTypes, or -1 for any other type, so the case numbers
    /// below must follow the array's order.
    /// </summary>
    protected override int GetKeyImpl(Type type)
        => Array.IndexOf(knownTypes, type); 
    static readonly Type[] knownTypes = new Type[] {
        typeof(Data.GameData),
        typeof(Data.Root)
    };
    protected override void Serialize(int key, object value, ProtoWriter writer) {
        switch (key) {
            case 0: Write((Data.GameData)value, writer); break;
            case 1: Write((Data.Root)value, writer); break;
        }
    }
    protected override object Deserialize(int key, object value, ProtoReader source) {
        switch (key) {
            case 0: return Read((Data.GameData)value, source);
            case 1: return Read((Data.Root)value, source);
            // Any key other than 0 or 1 yields null.
            default: return null;
        }
    }

    /// <summary>
    /// Allocates the target only once a field or the end of the message is reached, and registers
    /// the new instance with the reader through NoteObject.
    /// </summary>
    static T Create<T>(T value, ProtoReader source) where T : class, new() {
        if (value == null) {
            value = new T();
            ProtoReader.NoteObject(value, source);
        }
        return value;
    }

    /// <summary>
    /// Each non-null element is written as its own field with the same number. Null elements are
    /// dropped, so they do not survive a round trip and later elements move to lower indices.
    /// </summary>
    static void WriteBytesArray(int field, byte[][] items, ProtoWriter writer) {
        if (items == null) return;
        foreach (byte[] item in items) {
            if (item == null) continue;
            ProtoWriter.WriteFieldHeader(field, WireType.String, writer);
            ProtoWriter.WriteBytes(item, writer);
        }
    }

    static void WriteStringArray(int field, string[] items, ProtoWriter writer) {
        if (items == null) return;
        foreach (string item in items) {
            if (item == null) continue;
            ProtoWriter.WriteFieldHeader(field, WireType.String, writer);
            ProtoWriter.WriteString(item, writer);
        }
    }

    /// <summary>
    /// Runs after the first element's header has been read, and consumes that element plus every
    /// directly following element with the same field number. For example, an existing array of
    /// length 2 followed by 3 more elements gives a result of length 5, with the old elements at
    /// indices 0–1 and the new ones at 2–4.
    /// </summary>
    static byte[][] ReadBytesArray(byte[][] existing, ProtoReader source) {
        var items = new List<byte[]>();
        int field = source.FieldNumber;
        do {
            items.Add(ProtoReader.AppendBytes(null, source));
        } while (source.TryReadFieldHeader(field));
        int offset = existing == null ? 0 : existing.Length;
        var result = new byte[offset + items.Count][];
        if (offset != 0) existing.CopyTo(result, 0);
        items.CopyTo(result, offset);
        return result;
    }

    /// <summary>
    /// Works the same way as ReadBytesArray, but for string elements.
    /// </summary>
    static string[] ReadStringArray(string[] existing, ProtoReader source) {
        var items = new List<string>();
        int field = source.FieldNumber;
        do {
            items.Add(source.ReadString());
        } while (source.TryReadFieldHeader(field));
        int offset = existing == null ? 0 : existing.Length;
        var result = new string[offset + items.Count];
        if (offset != 0) existing.CopyTo(result, 0);
        items.CopyTo(result, offset);
        return result;
    }

    static void Write(Data.GameData value, ProtoWriter writer) {
        // The type check is exact, so a subclass instance is rejected instead of being written as
        // its base type.
        if (value.GetType() != typeof(Data.GameData))
            ThrowUnexpectedSubtype(typeof(Data.GameData), value.GetType());
        string key = value.key;
        if (key != null) {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
        WriteBytesArray(2, value.difficulty_easy, writer);
        WriteBytesArray(3, value.difficulty_normal, writer);
        WriteBytesArray(4, value.difficulty_hard, writer);
        WriteStringArray(5, value.board, writer);
        WriteStringArray(6, value.blocks, writer);
    }

    static Data.GameData Read(Data.GameData value, ProtoReader source) {
        int field;
        // ReadFieldHeader returns 0 at the end of the message or sub-item, which ends the loop.
        while ((field = source.ReadFieldHeader()) > 0) {
            value = Create(value, source);
            switch (field) {
                case 1:
                    string key = source.ReadString();
                    if (key != null) value.key = key;
                    break;
                case 2: value.difficulty_easy = ReadBytesArray(value.difficulty_easy, source); break;
                case 3: value.difficulty_normal = ReadBytesArray(value.difficulty_normal, source); break;
                case 4: value.difficulty_hard = ReadBytesArray(value.difficulty_hard, source); break;
                case 5: value.board = ReadStringArray(value.board, source); break;
                case 6: value.blocks = ReadStringArray(value.blocks, source); break;
                // Fields with unknown numbers are skipped, so extra fields do not stop the read.
                default: source.SkipField(); break;
            }
        }
        // Calling Create here makes an empty message produce a new instance instead of null.
        return Create(value, source);
    }

    static void Write(Data.Root value, ProtoWriter writer) {
        if (value.GetType() != typeof(Data.Root))
            ThrowUnexpectedSubtype(typeof(Data.Root), value.GetType());
        Data.GameData gameData = value.gameData;
        if (gameData != null) {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            // StartSubItem and EndSubItem bracket the nested write, so the GameData bytes are
            // written with a length prefix.
            SubItemToken token = ProtoWriter.StartSubItem(gameData, writer);
            Write(gameData, writer);
            ProtoWriter.EndSubItem(token, writer);
        }
    }

    static Data.Root Read(Data.Root value, ProtoReader source) {
        int field;
        while ((field = source.ReadFieldHeader()) > 0) {
            value = Create(value, source);
            if (field == 1) {
                SubItemToken token = ProtoReader.StartSubItem(source);
                // The current gameData is passed in, so when one already exists, the incoming
                // fields are merged into it.
                Data.GameData gameData = Read(value.gameData, source);
                ProtoReader.EndSubItem(token, source);
                if (gameData != null) value.gameData = gameData;
            } else {
                source.SkipField();
            }
        }
        return Create(value, source);
    }
}
