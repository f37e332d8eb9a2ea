using System;
using Google.FlatBuffers;

namespace Elnorex.Models.FlatBuffers.v2.Module
{

using global::System;
using global::Google.FlatBuffers;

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
