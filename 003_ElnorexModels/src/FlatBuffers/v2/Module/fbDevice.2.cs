using System;
using Google.FlatBuffers;

namespace Elnorex.Models.FlatBuffers.v2.Module
{

using global::System;
using global::Google.FlatBuffers;

public struct fbMotorControlDevice : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static fbMotorControlDevice GetRootAsfbMotorControlDevice(ByteBuffer _bb) { return GetRootAsfbMotorControlDevice(_bb, new fbMotorControlDevice()); }
  public static fbMotorControlDevice GetRootAsfbMotorControlDevice(ByteBuffer _bb, fbMotorControlDevice obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public fbMotorControlDevice __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public string ModuleSerialNumber { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetModuleSerialNumberBytes() { return __p.__vector_as_span(4); }
#else
  public ArraySegment<byte>? GetModuleSerialNumberBytes() { return __p.__vector_as_arraysegment(4); }
#endif
  public fbParticleDevice ParticleDevice { get { int o = __p.__offset(6); return o != 0 ? (fbParticleDevice)__p.bb.Get(o + __p.bb_pos) : fbParticleDevice.None; } }
  public uint Duration { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetUint(o + __p.bb_pos) : (uint)0; } }

  public static Offset<fbMotorControlDevice> CreatefbMotorControlDevice(FlatBufferBuilder builder,
      StringOffset moduleSerialNumberOffset = default(StringOffset),
      fbParticleDevice particleDevice = fbParticleDevice.None,
      uint duration = 0) {
    builder.StartTable(3);
    fbMotorControlDevice.AddDuration(builder, duration);
    fbMotorControlDevice.AddModuleSerialNumber(builder, moduleSerialNumberOffset);
    fbMotorControlDevice.AddParticleDevice(builder, particleDevice);
    return fbMotorControlDevice.EndfbMotorControlDevice(builder);
  }

  public static void StartfbMotorControlDevice(FlatBufferBuilder builder) { builder.StartTable(3); }
  public static void AddModuleSerialNumber(FlatBufferBuilder builder, StringOffset moduleSerialNumberOffset) { builder.AddOffset(0, moduleSerialNumberOffset.Value, 0); }
  public static void AddParticleDevice(FlatBufferBuilder builder, fbParticleDevice particleDevice) { builder.AddByte(1, (byte)particleDevice, 0); }
  public static void AddDuration(FlatBufferBuilder builder, uint duration) { builder.AddUint(2, duration, 0); }
  public static Offset<fbMotorControlDevice> EndfbMotorControlDevice(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<fbMotorControlDevice>(o);
  }
}

public struct fbRuleDevice : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static fbRuleDevice GetRootAsfbRuleDevice(ByteBuffer _bb) { return GetRootAsfbRuleDevice(_bb, new fbRuleDevice()); }
  public static fbRuleDevice GetRootAsfbRuleDevice(ByteBuffer _bb, fbRuleDevice obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public fbRuleDevice __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public fbParticleDevice ParticleDevice { get { int o = __p.__offset(4); return o != 0 ? (fbParticleDevice)__p.bb.Get(o + __p.bb_pos) : fbParticleDevice.None; } }
  public byte Throttle { get { int o = __p.__offset(6); return o != 0 ? __p.bb.Get(o + __p.bb_pos) : (byte)0; } }
  public string BacnetValue { get { int o = __p.__offset(8); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetBacnetValueBytes() { return __p.__vector_as_span(8); }
#else
  public ArraySegment<byte>? GetBacnetValueBytes() { return __p.__vector_as_arraysegment(8); }
#endif

  public static Offset<fbRuleDevice> CreatefbRuleDevice(FlatBufferBuilder builder,
      fbParticleDevice particleDevice = fbParticleDevice.None,
      byte throttle = 0,
      StringOffset bacnetValueOffset = default(StringOffset)) {
    builder.StartTable(3);
    fbRuleDevice.AddBacnetValue(builder, bacnetValueOffset);
    fbRuleDevice.AddThrottle(builder, throttle);
    fbRuleDevice.AddParticleDevice(builder, particleDevice);
    return fbRuleDevice.EndfbRuleDevice(builder);
  }

  public static void StartfbRuleDevice(FlatBufferBuilder builder) { builder.StartTable(3); }
  public static void AddParticleDevice(FlatBufferBuilder builder, fbParticleDevice particleDevice) { builder.AddByte(0, (byte)particleDevice, 0); }
  public static void AddThrottle(FlatBufferBuilder builder, byte throttle) { builder.AddByte(1, throttle, 0); }
  public static void AddBacnetValue(FlatBufferBuilder builder, StringOffset bacnetValueOffset) { builder.AddOffset(2, bacnetValueOffset.Value, 0); }
  public static Offset<fbRuleDevice> EndfbRuleDevice(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<fbRuleDevice>(o);
  }
}

public struct fbSchedule : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static fbSchedule GetRootAsfbSchedule(ByteBuffer _bb) { return GetRootAsfbSchedule(_bb, new fbSchedule()); }
  public static fbSchedule GetRootAsfbSchedule(ByteBuffer _bb, fbSchedule obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public fbSchedule __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public fbRuleDevice? RuleDevices(int j) { int o = __p.__offset(4); return o != 0 ? (fbRuleDevice?)(new fbRuleDevice()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int RuleDevicesLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }
  public int DosingRecipeId { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public fbDayOfWeek DayOfWeek { get { int o = __p.__offset(8); return o != 0 ? (fbDayOfWeek)__p.bb.Get(o + __p.bb_pos) : fbDayOfWeek.None; } }
  public int StartTime { get { int o = __p.__offset(10); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int EndTime { get { int o = __p.__offset(12); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int ThrottleFadeIn { get { int o = __p.__offset(14); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int ThrottleFadeOut { get { int o = __p.__offset(16); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int RuleDosingRecipeId { get { int o = __p.__offset(18); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

  public static Offset<fbSchedule> CreatefbSchedule(FlatBufferBuilder builder,
      VectorOffset ruleDevicesOffset = default(VectorOffset),
      int dosingRecipeId = 0,
      fbDayOfWeek dayOfWeek = fbDayOfWeek.None,
      int startTime = 0,
      int endTime = 0,
      int throttleFadeIn = 0,
      int throttleFadeOut = 0,
      int ruleDosingRecipeId = 0) {
    builder.StartTable(8);
    fbSchedule.AddRuleDosingRecipeId(builder, ruleDosingRecipeId);
    fbSchedule.AddThrottleFadeOut(builder, throttleFadeOut);
    fbSchedule.AddThrottleFadeIn(builder, throttleFadeIn);
    fbSchedule.AddEndTime(builder, endTime);
    fbSchedule.AddStartTime(builder, startTime);
    fbSchedule.AddDosingRecipeId(builder, dosingRecipeId);
    fbSchedule.AddRuleDevices(builder, ruleDevicesOffset);
    fbSchedule.AddDayOfWeek(builder, dayOfWeek);
    return fbSchedule.EndfbSchedule(builder);
  }

  public static void StartfbSchedule(FlatBufferBuilder builder) { builder.StartTable(8); }
  public static void AddRuleDevices(FlatBufferBuilder builder, VectorOffset ruleDevicesOffset) { builder.AddOffset(0, ruleDevicesOffset.Value, 0); }
  public static VectorOffset CreateRuleDevicesVector(FlatBufferBuilder builder, Offset<fbRuleDevice>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartRuleDevicesVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddDosingRecipeId(FlatBufferBuilder builder, int dosingRecipeId) { builder.AddInt(1, dosingRecipeId, 0); }
  public static void AddDayOfWeek(FlatBufferBuilder builder, fbDayOfWeek dayOfWeek) { builder.AddByte(2, (byte)dayOfWeek, 0); }
  public static void AddStartTime(FlatBufferBuilder builder, int startTime) { builder.AddInt(3, startTime, 0); }
  public static void AddEndTime(FlatBufferBuilder builder, int endTime) { builder.AddInt(4, endTime, 0); }
  public static void AddThrottleFadeIn(FlatBufferBuilder builder, int throttleFadeIn) { builder.AddInt(5, throttleFadeIn, 0); }
  public static void AddThrottleFadeOut(FlatBufferBuilder builder, int throttleFadeOut) { builder.AddInt(6, throttleFadeOut, 0); }
  public static void AddRuleDosingRecipeId(FlatBufferBuilder builder, int ruleDosingRecipeId) { builder.AddInt(7, ruleDosingRecipeId, 0); }
  public static Offset<fbSchedule> EndfbSchedule(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<fbSchedule>(o);
  }
}

public struct fbSensor : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static fbSensor GetRootAsfbSensor(ByteBuffer _bb) { return GetRootAsfbSensor(_bb, new fbSensor()); }
  public static fbSensor GetRootAsfbSensor(ByteBuffer _bb, fbSensor obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public fbSensor __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  public fbParticleSensor ParticleSensor { get { int o = __p.__offset(4); return o != 0 ? (fbParticleSensor)__p.bb.Get(o + __p.bb_pos) : fbParticleSensor.None; } }
  public float CalibrationSlope2 { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetFloat(o + __p.bb_pos) : (float)0.0f; } }
  public float CalibrationSlope { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetFloat(o + __p.bb_pos) : (float)0.0f; } }
  public float CalibrationIntercept { get { int o = __p.__offset(10); return o != 0 ? __p.bb.GetFloat(o + __p.bb_pos) : (float)0.0f; } }
  public byte CalibrationUnitOfMeasure { get { int o = __p.__offset(12); return o != 0 ? __p.bb.Get(o + __p.bb_pos) : (byte)0; } }
  public byte CalibrationDataPointMetric { get { int o = __p.__offset(14); return o != 0 ? __p.bb.Get(o + __p.bb_pos) : (byte)0; } }
  public string BacnetName { get { int o = __p.__offset(16); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetBacnetNameBytes() { return __p.__vector_as_span(16); }
#else
  public ArraySegment<byte>? GetBacnetNameBytes() { return __p.__vector_as_arraysegment(16); }
#endif
  public float CalibrationTemperature { get { int o = __p.__offset(18); return o != 0 ? __p.bb.GetFloat(o + __p.bb_pos) : (float)0.0f; } }
  public bool SupportsCovSubscription { get { int o = __p.__offset(20); return o != 0 ? 0!=__p.bb.Get(o + __p.bb_pos) : (bool)false; } }
  public string SerialNumber { get { int o = __p.__offset(22); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetSerialNumberBytes() { return __p.__vector_as_span(22); }
#else
  public ArraySegment<byte>? GetSerialNumberBytes() { return __p.__vector_as_arraysegment(22); }
#endif
  public string AggregateFromSensors(int j) { int o = __p.__offset(24); return o != 0 ? __p.__string(__p.__vector(o) + j * 4) : null; }
  public int AggregateFromSensorsLength { get { int o = __p.__offset(24); return o != 0 ? __p.__vector_len(o) : 0; } }
  public fbUniversalInputType UniversalInputType { get { int o = __p.__offset(26); return o != 0 ? (fbUniversalInputType)__p.bb.Get(o + __p.bb_pos) : fbUniversalInputType.Undefined; } }
  public fbGrowMedium GrowMedium { get { int o = __p.__offset(28); return o != 0 ? (fbGrowMedium)__p.bb.Get(o + __p.bb_pos) : fbGrowMedium.Undefined; } }
  public fbSoilEcType SoilEcType { get { int o = __p.__offset(30); return o != 0 ? (fbSoilEcType)__p.bb.Get(o + __p.bb_pos) : fbSoilEcType.Undefined; } }

  public static Offset<fbSensor> CreatefbSensor(FlatBufferBuilder builder,
      fbParticleSensor particleSensor = fbParticleSensor.None,
      float calibrationSlope2 = 0.0f,
      float calibrationSlope = 0.0f,
      float calibrationIntercept = 0.0f,
      byte calibrationUnitOfMeasure = 0,
      byte calibrationDataPointMetric = 0,
      StringOffset bacnetNameOffset = default(StringOffset),
      float calibrationTemperature = 0.0f,
      bool supportsCovSubscription = false,
      StringOffset serialNumberOffset = default(StringOffset),
      VectorOffset aggregateFromSensorsOffset = default(VectorOffset),
      fbUniversalInputType universalInputType = fbUniversalInputType.Undefined,
      fbGrowMedium growMedium = fbGrowMedium.Undefined,
      fbSoilEcType soilEcType = fbSoilEcType.Undefined) {
    builder.StartTable(14);
    fbSensor.AddAggregateFromSensors(builder, aggregateFromSensorsOffset);
    fbSensor.AddSerialNumber(builder, serialNumberOffset);
    fbSensor.AddCalibrationTemperature(builder, calibrationTemperature);
    fbSensor.AddBacnetName(builder, bacnetNameOffset);
    fbSensor.AddCalibrationIntercept(builder, calibrationIntercept);
    fbSensor.AddCalibrationSlope(builder, calibrationSlope);
    fbSensor.AddCalibrationSlope2(builder, calibrationSlope2);
    fbSensor.AddSoilEcType(builder, soilEcType);
    fbSensor.AddGrowMedium(builder, growMedium);
    fbSensor.AddUniversalInputType(builder, universalInputType);
    fbSensor.AddSupportsCovSubscription(builder, supportsCovSubscription);
    fbSensor.AddCalibrationDataPointMetric(builder, calibrationDataPointMetric);
    fbSensor.AddCalibrationUnitOfMeasure(builder, calibrationUnitOfMeasure);
    fbSensor.AddParticleSensor(builder, particleSensor);
    return fbSensor.EndfbSensor(builder);
  }

  public static void StartfbSensor(FlatBufferBuilder builder) { builder.StartTable(14); }
  public static void AddParticleSensor(FlatBufferBuilder builder, fbParticleSensor particleSensor) { builder.AddByte(0, (byte)particleSensor, 0); }
  public static void AddCalibrationSlope2(FlatBufferBuilder builder, float calibrationSlope2) { builder.AddFloat(1, calibrationSlope2, 0.0); }
  public static void AddCalibrationSlope(FlatBufferBuilder builder, float calibrationSlope) { builder.AddFloat(2, calibrationSlope, 0.0); }
  public static void AddCalibrationIntercept(FlatBufferBuilder builder, float calibrationIntercept) { builder.AddFloat(3, calibrationIntercept, 0.0); }
  public static void AddCalibrationUnitOfMeasure(FlatBufferBuilder builder, byte calibrationUnitOfMeasure) { builder.AddByte(4, calibrationUnitOfMeasure, 0); }
  public static void AddCalibrationDataPointMetric(FlatBufferBuilder builder, byte calibrationDataPointMetric) { builder.AddByte(5, calibrationDataPointMetric, 0); }
  public static void AddBacnetName(FlatBufferBuilder builder, StringOffset bacnetNameOffset) { builder.AddOffset(6, bacnetNameOffset.Value, 0); }
  public static void AddCalibrationTemperature(FlatBufferBuilder builder, float calibrationTemperature) { builder.AddFloat(7, calibrationTemperature, 0.0); }
  public static void AddSupportsCovSubscription(FlatBufferBuilder builder, bool supportsCovSubscription) { builder.AddBool(8, supportsCovSubscription, false); }
  public static void AddSerialNumber(FlatBufferBuilder builder, StringOffset serialNumberOffset) { builder.AddOffset(9, serialNumberOffset.Value, 0); }
  public static void AddAggregateFromSensors(FlatBufferBuilder builder, VectorOffset aggregateFromSensorsOffset) { builder.AddOffset(10, aggregateFromSensorsOffset.Value, 0); }
  public static VectorOffset CreateAggregateFromSensorsVector(FlatBufferBuilder builder, StringOffset[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  public static void StartAggregateFromSensorsVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddUniversalInputType(FlatBufferBuilder builder, fbUniversalInputType universalInputType) { builder.AddByte(11, (byte)universalInputType, 0); }
  public static void AddGrowMedium(FlatBufferBuilder builder, fbGrowMedium growMedium) { builder.AddByte(12, (byte)growMedium, 0); }
  public static void AddSoilEcType(FlatBufferBuilder builder, fbSoilEcType soilEcType) { builder.AddByte(13, (byte)soilEcType, 0); }
  public static Offset<fbSensor> EndfbSensor(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<fbSensor>(o);
  }
}


}
