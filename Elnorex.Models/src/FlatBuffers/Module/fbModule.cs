/*
 * Reads, builds and prints the binary module table held in a FlatBuffers buffer. fbModule is a
 * view over a shared ByteBuffer. Each getter finds its field through the table's vtable. Nested
 * sensors, devices and motor-control entries are further views over the same buffer, so the buffer
 * must outlive every view taken from it. Building runs the other way: strings, vectors and child
 * tables are created first. Then the module table is opened, its fields are added, the table is
 * closed and the buffer is finished. The text dump uses reflection for scalar and string fields
 * and explicit loops for vectors and nested tables.
 */
namespace Elnorex.Models.FlatBuffers.Module
{

using global::System;
using global::System.Reflection;
using global::Google.FlatBuffers;

public struct fbModule : IFlatbufferObject
{
  /// <summary>
  /// Holds the buffer and this table's position in it. A default-constructed fbModule has no buffer
  /// until __init runs.
  /// </summary>
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static fbModule GetRootAsfbModule(ByteBuffer _bb) { return GetRootAsfbModule(_bb, new fbModule()); }
  /// <summary>
  /// The root table's position is the 4-byte offset stored at the buffer's current position, plus
  /// that position. A buffer finished with a size prefix needs its position moved past the 4-byte
  /// length before this call.
  /// </summary>
  public static fbModule GetRootAsfbModule(ByteBuffer _bb, fbModule obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public fbModule __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Each getter asks the vtable for its field. __offset returns 0 when the field was never
  /// written, and the getter then returns its default instead of reading bytes. ProductType is
  /// stored as a single byte.
  /// </summary>
  public fbProductType ProductType { get { int o = __p.__offset(4); return o != 0 ? (fbProductType)__p.bb.Get(o + __p.bb_pos) : fbProductType.Hydropod; } }
  /// <summary>
  /// Null when the field is absent. Otherwise each call decodes a new string from the buffer bytes.
  /// </summary>
  public string SerialNumber { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
  public ArraySegment<byte>? GetSerialNumberBytes() { return __p.__vector_as_arraysegment(6); }
  /// <summary>
  /// The vector holds 4-byte offsets, so element j sits at j * 4 and __indirect follows it to the
  /// sensor table. j is not range-checked, so keep it below SensorsLength. The result is null only
  /// when the whole vector is absent.
  /// </summary>
  public fbSensor? Sensors(int j) { int o = __p.__offset(8); return o != 0 ? (fbSensor?)(new fbSensor()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  /// <summary>
  /// Returns 0 when the vector is absent, so loops bounded by this count never call Sensors on a
  /// missing vector.
  /// </summary>
  public int SensorsLength { get { int o = __p.__offset(8); return o != 0 ? __p.__vector_len(o) : 0; } }
  public fbDevice? Devices(int j) { int o = __p.__offset(10); return o != 0 ? (fbDevice?)(new fbDevice()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int DevicesLength { get { int o = __p.__offset(10); return o != 0 ? __p.__vector_len(o) : 0; } }
  public byte ExpansionIndex { get { int o = __p.__offset(12); return o != 0 ? __p.bb.Get(o + __p.bb_pos) : (byte)0; } }
  /// <summary>
  /// The field holds an offset to a single child table, which __indirect follows. The result is
  /// null when the field was not written.
  /// </summary>
  public fbMotorControlDevice? OpenMotorControlDevice { get { int o = __p.__offset(14); return o != 0 ? (fbMotorControlDevice?)(new fbMotorControlDevice()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  public fbMotorControlDevice? CloseMotorControlDevice { get { int o = __p.__offset(16); return o != 0 ? (fbMotorControlDevice?)(new fbMotorControlDevice()).__assign(__p.__indirect(o + __p.bb_pos), __p.bb) : null; } }
  /// <summary>
  /// Strings are stored by offset, so element j is at j * 4 and __string follows it. The result is
  /// null when the vector is absent.
  /// </summary>
  public string ChildAggregateModules(int j) { int o = __p.__offset(18); return o != 0 ? __p.__string(__p.__vector(o) + j * 4) : null; }
  public int ChildAggregateModulesLength { get { int o = __p.__offset(18); return o != 0 ? __p.__vector_len(o) : 0; } }

  /// <summary>
  /// All strings, vectors and child tables must be built before this call, because the builder
  /// rejects creating them while this table is open.
  /// </summary>
  public static Offset<fbModule> CreatefbModule(FlatBufferBuilder builder,
      fbProductType productType = fbProductType.Hydropod,
      StringOffset serialNumberOffset = default(StringOffset),
      VectorOffset sensorsOffset = default(VectorOffset),
      VectorOffset devicesOffset = default(VectorOffset),
      byte expansionIndex = 0,
      Offset<fbMotorControlDevice> openMotorControlDeviceOffset = default(Offset<fbMotorControlDevice>),
      Offset<fbMotorControlDevice> closeMotorControlDeviceOffset = default(Offset<fbMotorControlDevice>),
      VectorOffset childAggregateModulesOffset = default(VectorOffset)) {
    builder.StartTable(8);
    // The offset fields are added before the one-byte fields so the 4-byte values sit together and
    // the builder needs less padding.
    fbModule.AddChildAggregateModules(builder, childAggregateModulesOffset);
    fbModule.AddCloseMotorControlDevice(builder, closeMotorControlDeviceOffset);
    fbModule.AddOpenMotorControlDevice(builder, openMotorControlDeviceOffset);
    fbModule.AddDevices(builder, devicesOffset);
    fbModule.AddSensors(builder, sensorsOffset);
    fbModule.AddSerialNumber(builder, serialNumberOffset);
    fbModule.AddExpansionIndex(builder, expansionIndex);
    fbModule.AddProductType(builder, productType);
    return fbModule.EndfbModule(builder);
  }

  /// <summary>
  /// For the manual path, call StartfbModule, then any of the Add methods in any order, then
  /// EndfbModule. The 8 is the number of field slots, matching slots 0 to 7 used by the Add
  /// methods.
  /// </summary>
  public static void StartfbModule(FlatBufferBuilder builder) { builder.StartTable(8); }
  /// <summary>
  /// Slot n is read back at vtable offset 4 + 2n, so slot 0 is offset 4 for ProductType and slot 4
  /// is offset 12 for ExpansionIndex. A value equal to the default 0 is not written unless the
  /// builder forces defaults.
  /// </summary>
  public static void AddProductType(FlatBufferBuilder builder, fbProductType productType) { builder.AddByte(0, (byte)productType, 0); }
  public static void AddSerialNumber(FlatBufferBuilder builder, StringOffset serialNumberOffset) { builder.AddOffset(1, serialNumberOffset.Value, 0); }
  public static void AddSensors(FlatBufferBuilder builder, VectorOffset sensorsOffset) { builder.AddOffset(2, sensorsOffset.Value, 0); }
  /// <summary>
  /// The builder writes from the end of the buffer toward the start, so elements are added from
  /// last to first. For [a, b, c] it adds c, b, a, and Sensors(0) then reads a.
  /// </summary>
  public static VectorOffset CreateSensorsVector(FlatBufferBuilder builder, Offset<fbSensor>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  /// <summary>
  /// The caller must then add numElems offsets in reverse order and call builder.EndVector to get
  /// the VectorOffset.
  /// </summary>
  public static void StartSensorsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddDevices(FlatBufferBuilder builder, VectorOffset devicesOffset) { builder.AddOffset(3, devicesOffset.Value, 0); }
  public static VectorOffset CreateDevicesVector(FlatBufferBuilder builder, Offset<fbDevice>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartDevicesVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddExpansionIndex(FlatBufferBuilder builder, byte expansionIndex) { builder.AddByte(4, expansionIndex, 0); }
  public static void AddOpenMotorControlDevice(FlatBufferBuilder builder, Offset<fbMotorControlDevice> openMotorControlDeviceOffset) { builder.AddOffset(5, openMotorControlDeviceOffset.Value, 0); }
  public static void AddCloseMotorControlDevice(FlatBufferBuilder builder, Offset<fbMotorControlDevice> closeMotorControlDeviceOffset) { builder.AddOffset(6, closeMotorControlDeviceOffset.Value, 0); }
  public static void AddChildAggregateModules(FlatBufferBuilder builder, VectorOffset childAggregateModulesOffset) { builder.AddOffset(7, childAggregateModulesOffset.Value, 0); }
  public static VectorOffset CreateChildAggregateModulesVector(FlatBufferBuilder builder, StringOffset[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartChildAggregateModulesVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  /// <summary>
  /// EndObject writes the vtable and returns the table's offset. That offset is meaningful only
  /// within this builder.
  /// </summary>
  public static Offset<fbModule> EndfbModule(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<fbModule>(o);
  }
  /// <summary>
  /// Writes the root offset that GetRootAsfbModule reads to find the table.
  /// </summary>
  public static void FinishfbModuleBuffer(FlatBufferBuilder builder, Offset<fbModule> offset) { builder.Finish(offset.Value); }
  /// <summary>
  /// Works the same way but puts the 4-byte data length in front, so readers must skip that prefix
  /// before calling GetRootAsfbModule.
  /// </summary>
  public static void FinishSizePrefixedfbModuleBuffer(FlatBufferBuilder builder, Offset<fbModule> offset) { builder.FinishSizePrefixed(offset.Value); }
};

public static class fbModuleExtensions
{
    /// <summary>
    /// The output order is the module's scalar and string fields, then each sensor, then each
    /// device with its schedules, sensor triggers and timers, then the open and close motor-control
    /// entries. The two motor headers are always written; their fields follow only when the entry
    /// is present.
    /// </summary>
    public static string ToString(fbModule module)
    {
        var builder = new System.Text.StringBuilder();
        var moduleType = typeof(fbModule);
        // A null prefix leaves the top-level lines unindented; nested levels use two and four
        // spaces.
        appendLinesFromObjectProperties(module, moduleType, builder, null);
        appendSensors(module, builder);
        appendDevices(module, builder);
        builder.AppendLine($"OpenMotorControlDevice ->");
        if (module.OpenMotorControlDevice.HasValue) appendLinesFromObjectProperties(module.OpenMotorControlDevice.Value, typeof(fbMotorControlDevice), builder, "  ");
        builder.AppendLine($"CloseMotorControlDevice ->");
        if (module.CloseMotorControlDevice.HasValue) appendLinesFromObjectProperties(module.CloseMotorControlDevice.Value, typeof(fbMotorControlDevice), builder, "  ");
        return builder.ToString();
    }
    /// <summary>
    /// The header is written for every index. Devices(i) lacks a value only when the vector itself
    /// is absent, and a nonzero DevicesLength rules that out.
    /// </summary>
    private static void appendDevices(fbModule module, System.Text.StringBuilder stringBuilder)
    {
        for (var i = 0; i < module.DevicesLength; i++)
        {
            stringBuilder.AppendLine($"Device #{(i + 1)} ->");
            if (module.Devices(i).HasValue)
            {
                var device = module.Devices(i).Value;
                appendLinesFromObjectProperties(device, typeof(fbDevice), stringBuilder, "  ");
                appendSchedules(device, stringBuilder);
                appendSensorTriggers(device, stringBuilder);
                appendTimers(device, stringBuilder);
            }
        }
    }
    /// <summary>
    /// o arrives boxed. A Nullable with no value boxes to null and prints nothing. One with a value
    /// boxes its inner struct, so its properties can be read through type.
    /// </summary>
    private static void appendLinesFromObjectProperties(object o, Type type, System.Text.StringBuilder stringBuilder, string prefix)
    {
        if (o == null) return;
        foreach (var property in type.GetRuntimeProperties())
        {
            var propertyType = property.PropertyType.GetTypeInfo();
            // Prints only value-type and string properties, which skips ByteBuffer. It also skips
            // the *Length counts and the nullable motor-control properties, which ToString prints
            // in their own sections. Vector members are methods, not properties, so reflection
            // never reaches them. A typical line with prefix "  " is "  ExpansionIndex -> 2".
            if ((propertyType.IsValueType || propertyType.Name == "String") && !property.Name.EndsWith("Length") && !(propertyType.IsGenericType && propertyType.GenericTypeArguments[0].Name == "fbMotorControlDevice")) stringBuilder.AppendLine($"{prefix}{property.Name} -> {property.GetValue(o)}");
        }
    }
    /// <summary>
    /// A schedule with no value is skipped without a header, unlike a device.
    /// </summary>
    private static void appendSchedules(fbDevice device, System.Text.StringBuilder stringBuilder)
    {
        for (var i = 0; i < device.SchedulesLength; i++)
        {
            if (device.Schedules(i).HasValue)
            {
                var schedule = device.Schedules(i).Value;
                stringBuilder.AppendLine($"  Schedule #{(i + 1)} ->");
                appendLinesFromObjectProperties(schedule, typeof(fbSchedule), stringBuilder, "    ");
                // Each scalar-vector element gets its own line, numbered from 1.
                for (var j = 0; j < schedule.AdditionalDevicesLength; j++) stringBuilder.AppendLine($"    Add'l Device #{(j + 1)} -> {schedule.AdditionalDevices(j)}");
                for (var j = 0; j < schedule.AdditionalThrottlesLength; j++) stringBuilder.AppendLine($"    Add'l Throttle #{(j + 1)} -> {schedule.AdditionalThrottles(j)}");
                for (var j = 0; j < schedule.AdditionalInlineDosingRatesLength; j++) stringBuilder.AppendLine($"    Add'l Dosing Rate #{(j + 1)} -> {schedule.AdditionalInlineDosingRates(j)}");
            }
        }
    }
    private static void appendSensors(fbModule module, System.Text.StringBuilder stringBuilder)
    {
        for (var i = 0; i < module.SensorsLength; i++)
        {
            stringBuilder.AppendLine($"Sensor #{(i + 1)} ->");
            // Sensors(i) is passed as a nullable and relies on the null check in
            // appendLinesFromObjectProperties.
            appendLinesFromObjectProperties(module.Sensors(i), typeof(fbSensor), stringBuilder, "  ");
        }
    }
    private static void appendSensorTriggers(fbDevice device, System.Text.StringBuilder stringBuilder)
    {
        for (var i = 0; i < device.SensorTriggersLength; i++)
        {
            if (device.SensorTriggers(i).HasValue)
            {
                var trigger = device.SensorTriggers(i).Value;
                stringBuilder.AppendLine($"  SensorTrigger #{(i + 1)} ->");
                appendLinesFromObjectProperties(trigger, typeof(fbSensorTrigger), stringBuilder, "    ");
                for (var j = 0; j < trigger.AdditionalDevicesLength; j++) stringBuilder.AppendLine($"    Add'l Device #{(j + 1)} -> {trigger.AdditionalDevices(j)}");
                for (var j = 0; j < trigger.AdditionalThrottlesLength; j++) stringBuilder.AppendLine($"    Add'l Throttle #{(j + 1)} -> {trigger.AdditionalThrottles(j)}");
                for (var j = 0; j < trigger.AdditionalInlineDosingRatesLength; j++) stringBuilder.AppendLine($"    Add'l Dosing Rate #{(j + 1)} -> {trigger.AdditionalInlineDosingRates(j)}");
            }
        }
    }
    /// <summary>
    /// Uses the same layout as schedules and sensor triggers, one indent level under the device.
    /// </summary>
    private static void appendTimers(fbDevice module, System.Text.StringBuilder stringBuilder)
    {
        for (var i = 0; i < module.TimersLength; i++)
        {
            if (module.Timers(i).HasValue)
            {
                var timer = module.Timers(i).Value;
                stringBuilder.AppendLine($"  Timer #{(i + 1)} ->");
                appendLinesFromObjectProperties(timer, typeof(fbTimer), stringBuilder, "    ");
                for (var j = 0; j < timer.AdditionalDevicesLength; j++) stringBuilder.AppendLine($"    Add'l Device #{(j + 1)} -> {timer.AdditionalDevices(j)}");
                for (var j = 0; j < timer.AdditionalThrottlesLength; j++) stringBuilder.AppendLine($"    Add'l Throttle #{(j + 1)} -> {timer.AdditionalThrottles(j)}");
                for (var j = 0; j < timer.AdditionalInlineDosingRatesLength; j++) stringBuilder.AppendLine($"    Add'l Dosing Rate #{(j + 1)} -> {timer.AdditionalInlineDosingRates(j)}");
            }
        }
    }
}
}
