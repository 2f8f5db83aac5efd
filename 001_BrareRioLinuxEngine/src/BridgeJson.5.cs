/*
 * Supplies System.Text.Json metadata and direct writers for several payload types held by this
 * serializer context. For each type, a Create_ method builds a JsonTypeInfo from three parts that
 * must agree with each other. The first is a property initializer that lists the JSON members. The
 * second is a constructor-parameter list whose positions index the args array passed to the object
 * creator. The third is a SerializeHandler that writes the object straight from its getters.
 * Deserialization builds each payload through an object initializer fed from that args array,
 * because the members are init-only and their setters throw.
 */
namespace BrareRio.Linux.Engine;
internal sealed partial class BridgeJson : System.Text.Json.Serialization.JsonSerializerContext, System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
{
/// <summary>
/// Writes FreedPayload straight from its getters, taking property names from the PropName_ fields
/// and skipping any per-property metadata. A member added to FreedPayload will not appear in output
/// unless it is also written here.
/// </summary>
private void FreedPayloadSerializeHandler(System.Text.Json.Utf8JsonWriter writer, global::BrareRio.Linux.Engine.FreedPayload value)
{
    // A null reference is written as the JSON literal null, and the method returns before
    // WriteStartObject, so no object is left open on the writer.
    if (value is null)
    {
        writer.WriteNullValue();
        return;
    }

    // All three members are value types, so they are written unconditionally in the order
    // FreedBytes, Files, Skipped; a payload of 0, 0, 0 still yields all three properties.
    writer.WriteStartObject();
    writer.WriteNumber(PropName_freed_bytes, value.FreedBytes);
    writer.WriteNumber(PropName_files, value.Files);
    writer.WriteNumber(PropName_skipped, value.Skipped);
    writer.WriteEndObject();
}

/// <summary>
/// Describes FreedBytes, Files and Skipped as creator arguments. Position is the index into the
/// args array that the matching object creator reads, and IsMemberInitializer means the value is
/// assigned in an object initializer rather than passed to a real constructor. The ParameterType at
/// each position must match the cast applied to that slot.
/// </summary>
private static System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] FreedPayloadCtorParamInit() => new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
{
    new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
    {
        Name = "FreedBytes",
        ParameterType = typeof(long),
        Position = 0,
        IsNullable = false,
        IsMemberInitializer = true,
    },
    new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
    {
        Name = "Files",
        ParameterType = typeof(int),
        Position = 1,
        IsNullable = false,
        IsMemberInitializer = true,
    },
    new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
    {
        Name = "Skipped",
        ParameterType = typeof(int),
        Position = 2,
        IsNullable = false,
        IsMemberInitializer = true,
    },
};

///<summary>Defines the source generated JSON serialization contract for the given type.</summary>
public System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::BrareRio.Linux.Engine.KnownFolderPayload> KnownFolderPayload => _KnownFolderPayload ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::BrareRio.Linux.Engine.KnownFolderPayload>)Options.GetTypeInfo(typeof(global::BrareRio.Linux.Engine.KnownFolderPayload));
/// <summary>
/// Builds KnownFolderPayload's type info for the given options. If a runtime custom converter
/// covers the type, that result is used as is. Otherwise, object metadata is assembled from
/// KnownFolderPayloadPropInit, KnownFolderPayloadCtorParamInit and
/// KnownFolderPayloadSerializeHandler. Both paths mark this context as the originating resolver.
/// </summary>
private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::BrareRio.Linux.Engine.KnownFolderPayload> Create_KnownFolderPayload(System.Text.Json.JsonSerializerOptions options)
{
    // When this returns true, jsonTypeInfo already holds the converter-based info, and none of the
    // property or parameter metadata below is built.
    if (!TryGetTypeInfoForRuntimeCustomConverter<global::BrareRio.Linux.Engine.KnownFolderPayload>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::BrareRio.Linux.Engine.KnownFolderPayload> jsonTypeInfo))
    {
        var objectInfo = new System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::BrareRio.Linux.Engine.KnownFolderPayload>
        {
            // With no parameterless creator, every deserialized KnownFolderPayload comes from the
            // args-based creator, which copies args[0] to args[3] into Key, Name, Path and Added.
            // Those casts must match the ParameterType entries in KnownFolderPayloadCtorParamInit.
            ObjectCreator = null,
            ObjectWithParameterizedConstructorCreator = static args => new global::BrareRio.Linux.Engine.KnownFolderPayload(){ Key = (string)args[0], Name = (string)args[1], Path = (string)args[2], Added = (bool)args[3] },
            PropertyMetadataInitializer = _ => KnownFolderPayloadPropInit(options),
            ConstructorParameterMetadataInitializer = KnownFolderPayloadCtorParamInit,
            ConstructorAttributeProviderFactory = () => typeof(BrareRio.Linux.Engine.KnownFolderPayload).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |System.Reflection.BindingFlags.Instance, null, System.Array.Empty<System.Type>(), /*modifiers*/ null),
            SerializeHandler = KnownFolderPayloadSerializeHandler
        };

        // The property initializer is kept as a delegate that captures the same options passed
        // here, so KnownFolderPayloadPropInit runs against those options when the member list is
        // needed.
        jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::BrareRio.Linux.Engine.KnownFolderPayload>(options, objectInfo);
        // A null NumberHandling sets no type-level override, so number reading and writing follow
        // the options' own setting.
        jsonTypeInfo.NumberHandling = null;
    }

    // Set on both branches, so info obtained from a custom converter is also tied to this context.
    jsonTypeInfo.OriginatingResolver = this;
    return jsonTypeInfo;
}
/// <summary>
/// Returns the four JSON members of KnownFolderPayload in the order Key, Name, Path, Added, each
/// mapping a property name to its lowercase JSON name. The three strings are marked required and
/// non-nullable; Added, a bool, gets neither flag.
/// </summary>
private static System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] KnownFolderPayloadPropInit(System.Text.Json.JsonSerializerOptions options)
{
    // The array length must equal the number of slots filled below; an unfilled slot would leave a
    // null entry in the returned member list.
    var properties = new System.Text.Json.Serialization.Metadata.JsonPropertyInfo[4];

    // The Getter reads Key for metadata-driven writing. The Setter throws because Key is
    // init-only, so its value reaches the object only through the args-based creator.
    var info0 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
    {
        IsProperty = true,
        IsPublic = true,
        IsVirtual = false,
        DeclaringType = typeof(global::BrareRio.Linux.Engine.KnownFolderPayload),
        Converter = null,
        Getter = static obj => ((global::BrareRio.Linux.Engine.KnownFolderPayload)obj).Key,
        Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
        IgnoreCondition = null,
        HasJsonInclude = false,
        IsExtensionData = false,
        NumberHandling = null,
        PropertyName = "Key",
        JsonPropertyName = "key",
        AttributeProviderFactory = static () => typeof(BrareRio.Linux.Engine.KnownFolderPayload).GetProperty("Key", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |System.Reflection.BindingFlags.Instance, null, typeof(string), System.Array.Empty<System.Type>(), /*modifiers*/ null),
    };

    // The required and nullability flags are set on the created JsonPropertyInfo after
    // CreatePropertyInfo binds it to these options.
    properties[0] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
    // Because Key is required, reading a JSON object with no "key" member fails with a
    // JsonException instead of producing a payload whose Key is null.
    properties[0].IsRequired = true;
    // These two flags record Key as a non-nullable reference for writing and reading. They are
    // enforced only when the options turn on RespectNullableAnnotations; otherwise a JSON null for
    // "key" is still accepted.
    properties[0].IsGetNullable = false;
    properties[0].IsSetNullable = false;

    var info1 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
    {
        IsProperty = true,
        IsPublic = true,
        IsVirtual = false,
        DeclaringType = typeof(global::BrareRio.Linux.Engine.KnownFolderPayload),
        Converter = null,
        Getter = static obj => ((global::BrareRio.Linux.Engine.KnownFolderPayload)obj).Name,
        Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
        IgnoreCondition = null,
        HasJsonInclude = false,
        IsExtensionData = false,
        NumberHandling = null,
        PropertyName = "Name",
        JsonPropertyName = "name",
        AttributeProviderFactory = static () => typeof(BrareRio.Linux.Engine.KnownFolderPayload).GetProperty("Name", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |System.Reflection.BindingFlags.Instance, null, typeof(string), System.Array.Empty<System.Type>(), /*modifiers*/ null),
    };

    // Name gets the same required and non-nullable marking as Key, so incoming JSON must carry
    // "name" as well as "key" and "path".
    properties[1] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info1);
    properties[1].IsRequired = true;
    properties[1].IsGetNullable = false;
    properties[1].IsSetNullable = false;

    var info2 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
    {
        IsProperty = true,
        IsPublic = true,
        IsVirtual = false,
        DeclaringType = typeof(global::BrareRio.Linux.Engine.KnownFolderPayload),
        Converter = null,
        Getter = static obj => ((global::BrareRio.Linux.Engine.KnownFolderPayload)obj).Path,
        Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
        IgnoreCondition = null,
        HasJsonInclude = false,
        IsExtensionData = false,
        NumberHandling = null,
        PropertyName = "Path",
        JsonPropertyName = "path",
        AttributeProviderFactory = static () => typeof(BrareRio.Linux.Engine.KnownFolderPayload).GetProperty("Path", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |System.Reflection.BindingFlags.Instance, null, typeof(string), System.Array.Empty<System.Type>(), /*modifiers*/ null),
    };

    // Path is the last of the three required strings.
    properties[2] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info2);
    properties[2].IsRequired = true;
    properties[2].IsGetNullable = false;
    properties[2].IsSetNullable = false;

    // Added is a bool, which makes it the one KnownFolderPayload member with no required or
    // nullability flags.
    var info3 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
    {
        IsProperty = true,
        IsPublic = true,
        IsVirtual = false,
        DeclaringType = typeof(global::BrareRio.Linux.Engine.KnownFolderPayload),
        Converter = null,
        Getter = static obj => ((global::BrareRio.Linux.Engine.KnownFolderPayload)obj).Added,
        Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
        IgnoreCondition = null,
        HasJsonInclude = false,
        IsExtensionData = false,
        NumberHandling = null,
        PropertyName = "Added",
        JsonPropertyName = "added",
        AttributeProviderFactory = static () => typeof(BrareRio.Linux.Engine.KnownFolderPayload).GetProperty("Added", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |System.Reflection.BindingFlags.Instance, null, typeof(bool), System.Array.Empty<System.Type>(), /*modifiers*/ null),
    };

    // Because Added is not required, a JSON object without "added" still deserializes, and the
    // creator receives false for that slot.
    properties[3] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info3);

    return properties;
}

/// <summary>
/// Writes KnownFolderPayload in the order Key, Name, Path, Added. Null strings are left out rather
/// than written as null. For example, Key "docs", Name null, Path "/home/u/docs" and Added true
/// produce an object holding only Key, Path and Added.
/// </summary>
private void KnownFolderPayloadSerializeHandler(System.Text.Json.Utf8JsonWriter writer, global::BrareRio.Linux.Engine.KnownFolderPayload value)
{
    // A null payload becomes JSON null, and no object is started.
    if (value is null)
    {
        writer.WriteNullValue();
        return;
    }

    writer.WriteStartObject();
    {
        // Key is read into a local once, so the null check and the write see the same value.
        var valueKey = value.Key;
        if (valueKey != null)
        {
            writer.WriteString(PropName_key, valueKey);
        }
    }

    {
        var valueName = value.Name;
        if (valueName != null)
        {
            writer.WriteString(PropName_name, valueName);
        }
    }

    {
        var valuePath = value.Path;
        if (valuePath != null)
        {
            writer.WriteString(PropName_path, valuePath);
        }
    }

    // Added is written on every call, so false still appears in the output.
    writer.WriteBoolean(PropName_added, value.Added);
    writer.WriteEndObject();
}

/// <summary>
/// Defines four creator arguments in the same order as the initializer in
/// Create_KnownFolderPayload, from args[0] Key to args[3] Added. Each ParameterType must match the
/// cast on that slot; for example, typeof(bool) at Position 3 pairs with (bool)args[3].
/// </summary>
private static System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] KnownFolderPayloadCtorParamInit() => new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
{
    new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
    {
        Name = "Key",
        ParameterType = typeof(string),
        Position = 0,
        IsNullable = false,
        IsMemberInitializer = true,
    },
    new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
    {
        Name = "Name",
        ParameterType = typeof(string),
        Position = 1,
        IsNullable = false,
        IsMemberInitializer = true,
    },
    new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
    {
        Name = "Path",
        ParameterType = typeof(string),
        Position = 2,
        IsNullable = false,
        IsMemberInitializer = true,
    },
    new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
    {
        Name = "Added",
        ParameterType = typeof(bool),
        Position = 3,
        IsNullable = false,
        IsMemberInitializer = true,
    },
};

///<summary>Defines the source generated JSON serialization contract for the given type.</summary>
public System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::BrareRio.Linux.Engine.LocalSpacePayload> LocalSpacePayload => _LocalSpacePayload ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::BrareRio.Linux.Engine.LocalSpacePayload>)Options.GetTypeInfo(typeof(global::BrareRio.Linux.Engine.LocalSpacePayload));
/// <summary>
/// Follows the same sequence as Create_KnownFolderPayload, this time for LocalSpacePayload. A
/// runtime custom converter is used if one covers the type; otherwise object info is built from
/// LocalSpacePayloadPropInit, LocalSpacePayloadCtorParamInit and LocalSpacePayloadSerializeHandler.
/// </summary>
private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::BrareRio.Linux.Engine.LocalSpacePayload> Create_LocalSpacePayload(System.Text.Json.JsonSerializerOptions options)
{
    // When this succeeds, the object metadata is skipped, and the only change made below is
    // setting OriginatingResolver.
    if (!TryGetTypeInfoForRuntimeCustomConverter<global::BrareRio.Linux.Engine.LocalSpacePayload>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::BrareRio.Linux.Engine.LocalSpacePayload> jsonTypeInfo))
    {
        var objectInfo = new System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::BrareRio.Linux.Engine.LocalSpacePayload>
        {
            // A null ObjectCreator again forces the args-based creator. It reads args[0]
            // HydratedBytes as long, args[1] Files as int, args[2] PinnedBytes as long and args[3]
            // Pinned as an IReadOnlyList of PinnedPayload, matching the positions in
            // LocalSpacePayloadCtorParamInit.
            ObjectCreator = null,
            ObjectWithParameterizedConstructorCreator = static args => new global::BrareRio.Linux.Engine.LocalSpacePayload(){ HydratedBytes = (long)args[0], Files = (int)args[1], PinnedBytes = (long)args[2], Pinned = (System.Collections.Generic.IReadOnlyList<global::BrareRio.Linux.Engine.PinnedPayload>)args[3] },
            PropertyMetadataInitializer = _ => LocalSpacePayloadPropInit(options),
            ConstructorParameterMetadataInitializer = LocalSpacePayloadCtorParamInit,
            ConstructorAttributeProviderFactory = () => typeof(BrareRio.Linux.Engine.LocalSpacePayload).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |System.Reflection.BindingFlags.Instance, null, System.Array.Empty<System.Type>(), /*modifiers*/ null),
            SerializeHandler = LocalSpacePayloadSerializeHandler
        };

        jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::BrareRio.Linux.Engine.LocalSpacePayload>(options, objectInfo);
        jsonTypeInfo.NumberHandling = null;
    }

    jsonTypeInfo.OriginatingResolver = this;
    return jsonTypeInfo;
}
/// <summary>
/// Returns the four members HydratedBytes, Files, PinnedBytes and Pinned. Unlike the
/// KnownFolderPayload members, none is marked required, so any of them may be absent from incoming
/// JSON; the creator then receives the type's default in that slot, 0 for the numbers and null for
/// Pinned.
/// </summary>
private static System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] LocalSpacePayloadPropInit(System.Text.Json.JsonSerializerOptions options)
{
    var properties = new System.Text.Json.Serialization.Metadata.JsonPropertyInfo[4];

    var info0 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long>
    {
        IsProperty = true,
        IsPublic = true,
        IsVirtual = false,
        DeclaringType = typeof(global::BrareRio.Linux.Engine.LocalSpacePayload),
        Converter = null,
        Getter = static obj => ((global::BrareRio.Linux.Engine.LocalSpacePayload)obj).HydratedBytes,
        Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
        IgnoreCondition = null,
        HasJsonInclude = false,
        IsExtensionData = false,
        NumberHandling = null,
        PropertyName = "HydratedBytes",
        JsonPropertyName = "hydrated_bytes",
        AttributeProviderFactory = static () => typeof(BrareRio.Linux.Engine.LocalSpacePayload).GetProperty("HydratedBytes", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |System.Reflection.BindingFlags.Instance, null, typeof(long), System.Array.Empty<System.Type>(), /*modifiers*/ null),
    };

    // The long and int members get no extra flags, since value types cannot hold null.
    properties[0] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info0);

    var info1 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
    {
        IsProperty = true,
        IsPublic = true,
        IsVirtual = false,
        DeclaringType = typeof(global::BrareRio.Linux.Engine.LocalSpacePayload),
        Converter = null,
        Getter = static obj => ((global::BrareRio.Linux.Engine.LocalSpacePayload)obj).Files,
        Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
        IgnoreCondition = null,
        HasJsonInclude = false,
        IsExtensionData = false,
        NumberHandling = null,
        PropertyName = "Files",
        JsonPropertyName = "files",
        AttributeProviderFactory = static () => typeof(BrareRio.Linux.Engine.LocalSpacePayload).GetProperty("Files", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |System.Reflection.BindingFlags.Instance, null, typeof(int), System.Array.Empty<System.Type>(), /*modifiers*/ null),
    };

    properties[1] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info1);

    var info2 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long>
    {
        IsProperty = true,
        IsPublic = true,
        IsVirtual = false,
        DeclaringType = typeof(global::BrareRio.Linux.Engine.LocalSpacePayload),
        Converter = null,
        Getter = static obj => ((global::BrareRio.Linux.Engine.LocalSpacePayload)obj).PinnedBytes,
        Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
        IgnoreCondition = null,
        HasJsonInclude = false,
        IsExtensionData = false,
        NumberHandling = null,
        PropertyName = "PinnedBytes",
        JsonPropertyName = "pinned_bytes",
        AttributeProviderFactory = static () => typeof(BrareRio.Linux.Engine.LocalSpacePayload).GetProperty("PinnedBytes", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |System.Reflection.BindingFlags.Instance, null, typeof(long), System.Array.Empty<System.Type>(), /*modifiers*/ null),
    };

    properties[2] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info2);

    // Pinned is declared as the interface IReadOnlyList of PinnedPayload, so the creator's cast on
    // args[3] and this metadata both use the interface type rather than a concrete list.
    var info3 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<System.Collections.Generic.IReadOnlyList<global::BrareRio.Linux.Engine.PinnedPayload>>
    {
        IsProperty = true,
        IsPublic = true,
        IsVirtual = false,
        DeclaringType = typeof(global::BrareRio.Linux.Engine.LocalSpacePayload),
        Converter = null,
        Getter = static obj => ((global::BrareRio.Linux.Engine.LocalSpacePayload)obj).Pinned,
        Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
        IgnoreCondition = null,
        HasJsonInclude = false,
        IsExtensionData = false,
        NumberHandling = null,
        PropertyName = "Pinned",
        JsonPropertyName = "pinned",
        AttributeProviderFactory = static () => typeof(BrareRio.Linux.Engine.LocalSpacePayload).GetProperty("Pinned", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |System.Reflection.BindingFlags.Instance, null, typeof(System.Collections.Generic.IReadOnlyList<global::BrareRio.Linux.Engine.PinnedPayload>), System.Array.Empty<System.Type>(), /*modifiers*/ null),
    };

    // Only Pinned gets nullability flags here, because it is the single reference-typed member of
    // LocalSpacePayload.
    properties[3] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<System.Collections.Generic.IReadOnlyList<global::BrareRio.Linux.Engine.PinnedPayload>>(options, info3);
    // Pinned is marked non-nullable but not required. Omitting "pinned" from the JSON is allowed,
    // while a JSON null for it is rejected only when the options enforce nullable annotations.
    properties[3].IsGetNullable = false;
    properties[3].IsSetNullable = false;

    return properties;
}

/// <summary>
/// Writes the three numbers unconditionally, then Pinned only when it is non-null. With
/// HydratedBytes 4096, Files 2, PinnedBytes 0 and Pinned null, the object holds just the three
/// numbers. An empty but non-null list still writes the Pinned property name, followed by whatever
/// the list handler emits for zero items.
/// </summary>
private void LocalSpacePayloadSerializeHandler(System.Text.Json.Utf8JsonWriter writer, global::BrareRio.Linux.Engine.LocalSpacePayload value)
{
    if (value is null)
    {
        writer.WriteNullValue();
        return;
    }

    writer.WriteStartObject();
    // PropName_files, used on the next line, is also used by FreedPayloadSerializeHandler, so both
    // types share one name field for their Files member.
    writer.WriteNumber(PropName_hydrated_bytes, value.HydratedBytes);
    writer.WriteNumber(PropName_files, value.Files);
    writer.WriteNumber(PropName_pinned_bytes, value.PinnedBytes);
    {
        // Pinned is read into a local once, so the null check and the hand-off use the same list.
        var valuePinned = value.Pinned;
        if (valuePinned != null)
        {
            // The property name is written here, before the call, because
            // IReadOnlyListPinnedPayloadSerializeHandler is invoked in value position and writes
            // only the list itself.
            writer.WritePropertyName(PropName_pinned);
            IReadOnlyListPinnedPayloadSerializeHandler(writer, valuePinned);
        }
    }

    writer.WriteEndObject();
}

/// <summary>
/// Positions 0 to 3 are the args indexes read in Create_LocalSpacePayload. typeof(long) at
/// positions 0 and 2 must match the (long) casts there, and typeof(int) at position 1 must match
/// the (int) cast for Files.
/// </summary>
private static System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] LocalSpacePayloadCtorParamInit() => new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
{
    new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
    {
        Name = "HydratedBytes",
        ParameterType = typeof(long),
        Position = 0,
        IsNullable = false,
        IsMemberInitializer = true,
    },
    new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
    {
        Name = "Files",
        ParameterType = typeof(int),
        Position = 1,
        IsNullable = false,
        IsMemberInitializer = true,
    },
    new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
    {
        Name = "PinnedBytes",
        ParameterType = typeof(long),
        Position = 2,
        IsNullable = false,
        IsMemberInitializer = true,
    },
    new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
    {
        Name = "Pinned",
        ParameterType = typeof(System.Collections.Generic.IReadOnlyList<global::BrareRio.Linux.Engine.PinnedPayload>),
        Position = 3,
        IsNullable = false,
        IsMemberInitializer = true,
    },
};

///<summary>Defines the source generated JSON serialization contract for the given type.</summary>
public System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::BrareRio.Linux.Engine.NavigatePayload> NavigatePayload => _NavigatePayload ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::BrareRio.Linux.Engine.NavigatePayload>)Options.GetTypeInfo(typeof(global::BrareRio.Linux.Engine.NavigatePayload));
/// <summary>
/// Builds NavigatePayload's type info by the same converter-or-metadata sequence as the types
/// above, with the single member View.
/// </summary>
private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::BrareRio.Linux.Engine.NavigatePayload> Create_NavigatePayload(System.Text.Json.JsonSerializerOptions options)
{
    if (!TryGetTypeInfoForRuntimeCustomConverter<global::BrareRio.Linux.Engine.NavigatePayload>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::BrareRio.Linux.Engine.NavigatePayload> jsonTypeInfo))
    {
        var objectInfo = new System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::BrareRio.Linux.Engine.NavigatePayload>
        {
            // The only args slot, args[0], supplies View through an object initializer, since no
            // parameterless creator is given.
            ObjectCreator = null,
            ObjectWithParameterizedConstructorCreator = static args => new global::BrareRio.Linux.Engine.NavigatePayload(){ View = (string)args[0] },
            PropertyMetadataInitializer = _ => NavigatePayloadPropInit(options),
            ConstructorParameterMetadataInitializer = NavigatePayloadCtorParamInit,
            ConstructorAttributeProviderFactory = () => typeof(BrareRio.Linux.Engine.NavigatePayload).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |System.Reflection.BindingFlags.Instance, null, System.Array.Empty<System.Type>(), /*modifiers*/ null),
            SerializeHandler = NavigatePayloadSerializeHandler
        };

        jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::BrareRio.Linux.Engine.NavigatePayload>(options, objectInfo);
        jsonTypeInfo.NumberHandling = null;
    }

    jsonTypeInfo.OriginatingResolver = this;
    return jsonTypeInfo;
}
/// <summary>
/// Returns the single member View, marked required and non-nullable, so a JSON object without
/// "view" fails to deserialize with a JsonException.
/// </summary>
private static System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] NavigatePayloadPropInit(System.Text.Json.JsonSerializerOptions options)
{
    var properties = new System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

    var info0 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
    {
        IsProperty = true,
        IsPublic = true,
        IsVirtual = false,
        DeclaringType = typeof(global::BrareRio.Linux.Engine.NavigatePayload),
        Converter = null,
        Getter = static obj => ((global::BrareRio.Linux.Engine.NavigatePayload)obj).View,
        Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
        IgnoreCondition = null,
        HasJsonInclude = false,
        IsExtensionData = false,
        NumberHandling = null,
        PropertyName = "View",
        JsonPropertyName = "view",
        AttributeProviderFactory = static () => typeof(BrareRio.Linux.Engine.NavigatePayload).GetProperty("View", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |System.Reflection.BindingFlags.Instance, null, typeof(string), System.Array.Empty<System.Type>(), /*modifiers*/ null),
    };

    properties[0] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
    properties[0].IsRequired = true;
    properties[0].IsGetNullable = false;
    properties[0].IsSetNullable = false;

    return properties;
}

/// <summary>
/// Writes an object containing only View. A null View is skipped, which yields the empty object {},
/// while a null payload yields JSON null.
/// </summary>
private void NavigatePayloadSerializeHandler(System.Text.Json.Utf8JsonWriter writer, global::BrareRio.Linux.Engine.NavigatePayload value)
{
    if (value is null)
    {
        writer.WriteNullValue();
        return;
    }

    writer.WriteStartObject();
    {
        var valueView = value.View;
        if (valueView != null)
        {
            writer.WriteString(PropName_view, valueView);
        }
    }

    writer.WriteEndObject();
}

/// <summary>
/// Defines one creator argument, View at Position 0, which Create_NavigatePayload reads as
/// (string)args[0].
/// </summary>
private static System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] NavigatePayloadCtorParamInit() => new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
{
    new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
    {
        Name = "View",
        ParameterType = typeof(string),
        Position = 0,
        IsNullable = false,
        IsMemberInitializer = true,
    },
};

///<summary>Defines the source generated JSON serialization contract for the given type.</summary>
public System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::BrareRio.Linux.Engine.PinnedPayload> PinnedPayload => _PinnedPayload ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::BrareRio.Linux.Engine.PinnedPayload>)Options.GetTypeInfo(typeof(global::BrareRio.Linux.Engine.PinnedPayload));
}
