/*
 * Reads and builds one schedule table. It holds a day-of-week byte, start and end times, a
 * throttle with fade-in and fade-out values, a dose in milliliters per gallon, and three scalar
 * vectors: additional devices, throttles and inline dosing rates. Getters read straight from the
 * shared buffer and return the field's default when the field was not written. On the build side,
 * the three vectors must be created before StartfbSchedule or CreatefbSchedule. fbModuleExtensions
 * prints the scalar fields by reflection and the vectors element by element.
 */
namespace Elnorex.Models.FlatBuffers.Module
{

using global::System;
using global::Google.FlatBuffers;

public struct fbSchedule : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static fbSchedule GetRootAsfbSchedule(ByteBuffer _bb) { return GetRootAsfbSchedule(_bb, new fbSchedule()); }
  public static fbSchedule GetRootAsfbSchedule(ByteBuffer _bb, fbSchedule obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public fbSchedule __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Read from one byte and cast to the enum. Returns fbDayOfWeek.None when the field is absent.
  /// </summary>
  public fbDayOfWeek DayOfWeek { get { int o = __p.__offset(4); return o != 0 ? (fbDayOfWeek)__p.bb.Get(o + __p.bb_pos) : fbDayOfWeek.None; } }
  public int StartTime { get { int o = __p.__offset(6); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int EndTime { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int Throttle { get { int o = __p.__offset(10); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int ThrottleFadeIn { get { int o = __p.__offset(12); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public int ThrottleFadeOut { get { int o = __p.__offset(14); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
  public float MillilitersPerGallon { get { int o = __p.__offset(16); return o != 0 ? __p.bb.GetFloat(o + __p.bb_pos) : (float)0; } }
  /// <summary>
  /// Scalar vectors hold their values inline, so element j is read at j * 4 with no __indirect. j
  /// is not range-checked, so keep it below AdditionalDevicesLength.
  /// </summary>
  public int AdditionalDevices(int j) { int o = __p.__offset(18); return o != 0 ? __p.bb.GetInt(__p.__vector(o) + j * 4) : (int)0; }
  public int AdditionalDevicesLength { get { int o = __p.__offset(18); return o != 0 ? __p.__vector_len(o) : 0; } }
  /// <summary>
  /// Returns the vector's raw bytes in the buffer's little-endian layout, or null when the vector
  /// is absent.
  /// </summary>
  public ArraySegment<byte>? GetAdditionalDevicesBytes() { return __p.__vector_as_arraysegment(18); }
  public int AdditionalThrottles(int j) { int o = __p.__offset(20); return o != 0 ? __p.bb.GetInt(__p.__vector(o) + j * 4) : (int)0; }
  public int AdditionalThrottlesLength { get { int o = __p.__offset(20); return o != 0 ? __p.__vector_len(o) : 0; } }
  public ArraySegment<byte>? GetAdditionalThrottlesBytes() { return __p.__vector_as_arraysegment(20); }
  /// <summary>
  /// Dosing rates are 2-byte ushorts, so the stride is j * 2. With rates [100, 250], the second
  /// rate is read 2 bytes after the first.
  /// </summary>
  public ushort AdditionalInlineDosingRates(int j) { int o = __p.__offset(22); return o != 0 ? __p.bb.GetUshort(__p.__vector(o) + j * 2) : (ushort)0; }
  public int AdditionalInlineDosingRatesLength { get { int o = __p.__offset(22); return o != 0 ? __p.__vector_len(o) : 0; } }
  public ArraySegment<byte>? GetAdditionalInlineDosingRatesBytes() { return __p.__vector_as_arraysegment(22); }

  public static Offset<fbSchedule> CreatefbSchedule(FlatBufferBuilder builder,
      fbDayOfWeek dayOfWeek = fbDayOfWeek.None,
      int startTime = 0,
      int endTime = 0,
      int throttle = 0,
      int throttleFadeIn = 0,
      int throttleFadeOut = 0,
      float millilitersPerGallon = 0,
      VectorOffset additionalDevicesOffset = default(VectorOffset),
      VectorOffset additionalThrottlesOffset = default(VectorOffset),
      VectorOffset additionalInlineDosingRatesOffset = default(VectorOffset)) {
    // The three vector offsets are added first, then the 4-byte scalars, then the one-byte day, so
    // the wider fields sit together. Any argument left at its default, such as throttle 0, is not
    // written and reads back as 0.
    builder.StartTable(10);
    fbSchedule.AddAdditionalInlineDosingRates(builder, additionalInlineDosingRatesOffset);
    fbSchedule.AddAdditionalThrottles(builder, additionalThrottlesOffset);
    fbSchedule.AddAdditionalDevices(builder, additionalDevicesOffset);
    fbSchedule.AddMillilitersPerGallon(builder, millilitersPerGallon);
    fbSchedule.AddThrottleFadeOut(builder, throttleFadeOut);
    fbSchedule.AddThrottleFadeIn(builder, throttleFadeIn);
    fbSchedule.AddThrottle(builder, throttle);
    fbSchedule.AddEndTime(builder, endTime);
    fbSchedule.AddStartTime(builder, startTime);
    fbSchedule.AddDayOfWeek(builder, dayOfWeek);
    return fbSchedule.EndfbSchedule(builder);
  }

  public static void StartfbSchedule(FlatBufferBuilder builder) { builder.StartTable(10); }
  public static void AddDayOfWeek(FlatBufferBuilder builder, fbDayOfWeek dayOfWeek) { builder.AddByte(0, (byte)dayOfWeek, 0); }
  public static void AddStartTime(FlatBufferBuilder builder, int startTime) { builder.AddInt(1, startTime, 0); }
  public static void AddEndTime(FlatBufferBuilder builder, int endTime) { builder.AddInt(2, endTime, 0); }
  public static void AddThrottle(FlatBufferBuilder builder, int throttle) { builder.AddInt(3, throttle, 0); }
  public static void AddThrottleFadeIn(FlatBufferBuilder builder, int throttleFadeIn) { builder.AddInt(4, throttleFadeIn, 0); }
  public static void AddThrottleFadeOut(FlatBufferBuilder builder, int throttleFadeOut) { builder.AddInt(5, throttleFadeOut, 0); }
  public static void AddMillilitersPerGallon(FlatBufferBuilder builder, float millilitersPerGallon) { builder.AddFloat(6, millilitersPerGallon, 0); }
  public static void AddAdditionalDevices(FlatBufferBuilder builder, VectorOffset additionalDevicesOffset) { builder.AddOffset(7, additionalDevicesOffset.Value, 0); }
  /// <summary>
  /// Elements are added from last to first because the builder fills backward. For [7, 9] it adds 9
  /// then 7, and AdditionalDevices(0) reads 7.
  /// </summary>
  public static VectorOffset CreateAdditionalDevicesVector(FlatBufferBuilder builder, int[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddInt(data[i]); return builder.EndVector(); }
  public static void StartAdditionalDevicesVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddAdditionalThrottles(FlatBufferBuilder builder, VectorOffset additionalThrottlesOffset) { builder.AddOffset(8, additionalThrottlesOffset.Value, 0); }
  public static VectorOffset CreateAdditionalThrottlesVector(FlatBufferBuilder builder, int[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddInt(data[i]); return builder.EndVector(); }
  public static void StartAdditionalThrottlesVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddAdditionalInlineDosingRates(FlatBufferBuilder builder, VectorOffset additionalInlineDosingRatesOffset) { builder.AddOffset(9, additionalInlineDosingRatesOffset.Value, 0); }
  /// <summary>
  /// Uses 2-byte elements and 2-byte alignment, matching the j * 2 stride in
  /// AdditionalInlineDosingRates.
  /// </summary>
  public static VectorOffset CreateAdditionalInlineDosingRatesVector(FlatBufferBuilder builder, ushort[] data) { builder.StartVector(2, data.Length, 2); for (int i = data.Length - 1; i >= 0; i--) builder.AddUshort(data[i]); return builder.EndVector(); }
  /// <summary>
  /// The caller then adds numElems ushorts with builder.AddUshort in reverse order and finishes
  /// with builder.EndVector.
  /// </summary>
  public static void StartAdditionalInlineDosingRatesVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(2, numElems, 2); }
  /// <summary>
  /// The returned offset is what a parent table stores in its schedule vector, and it is valid only
  /// within this builder.
  /// </summary>
  public static Offset<fbSchedule> EndfbSchedule(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<fbSchedule>(o);
  }
};

}
