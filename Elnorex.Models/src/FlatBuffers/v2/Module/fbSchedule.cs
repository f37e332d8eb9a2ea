/*
 * Reads and writes one schedule table in the FlatBuffers binary format: the rule devices it
 * drives, a dosing recipe id, a day-of-week bit value, start and end times, throttle fade-in and
 * fade-out, and a rule dosing recipe id. Reading wraps a ByteBuffer, and each property looks its
 * field up in the table's vtable, giving 0, None or null when the field was not written. Writing
 * uses a FlatBufferBuilder: the rule devices and their vector are finished first, then
 * StartfbSchedule or CreatefbSchedule opens the table, the Add methods fill it, and EndfbSchedule
 * closes it.
 */
using System;
using Google.FlatBuffers;

namespace Elnorex.Models.FlatBuffers.v2.Module
{

using global::System;
using global::Google.FlatBuffers;

public struct fbSchedule : IFlatbufferObject
{
  private Table __p;
  public ByteBuffer ByteBuffer { get { return __p.bb; } }
  public static fbSchedule GetRootAsfbSchedule(ByteBuffer _bb) { return GetRootAsfbSchedule(_bb, new fbSchedule()); }
  /// <summary>
  /// The int at the buffer's position is the root table's offset relative to that position, so the
  /// two are added to get the table's absolute start.
  /// </summary>
  public static fbSchedule GetRootAsfbSchedule(ByteBuffer _bb, fbSchedule obj) { return (obj.__assign(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public void __init(int _i, ByteBuffer _bb) { __p = new Table(_i, _bb); }
  public fbSchedule __assign(int _i, ByteBuffer _bb) { __init(_i, _bb); return this; }

  /// <summary>
  /// Vector elements are 4-byte offsets, and __indirect follows element j to its fbRuleDevice
  /// table; j is expected to run from 0 to RuleDevicesLength - 1, and the whole call gives null
  /// when the schedule has no rule devices.
  /// </summary>
  public fbRuleDevice? RuleDevices(int j) { int o = __p.__offset(4); return o != 0 ? (fbRuleDevice?)(new fbRuleDevice()).__assign(__p.__indirect(__p.__vector(o) + j * 4), __p.bb) : null; }
  public int RuleDevicesLength { get { int o = __p.__offset(4); return o != 0 ? __p.__vector_len(o) : 0; } }
  /// <summary>
  /// Field n sits at vtable offset 4 + 2n, so DosingRecipeId (field 1) reads offset 6 and StartTime
  /// (field 3) reads offset 10.
  /// </summary>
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
    // Fields go in from widest to narrowest, with the single-byte DayOfWeek last, which keeps
    // padding small; ruleDevicesOffset must already exist because nothing else can be built while
    // the table is open.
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
  /// <summary>
  /// A value equal to the given default (0 here) is not stored, so an explicit 0 reads back the
  /// same as a missing field.
  /// </summary>
  public static void AddRuleDevices(FlatBufferBuilder builder, VectorOffset ruleDevicesOffset) { builder.AddOffset(0, ruleDevicesOffset.Value, 0); }
  /// <summary>
  /// The builder writes from the end of the buffer toward its start, so adding offsets from last to
  /// first leaves them in data order.
  /// </summary>
  public static VectorOffset CreateRuleDevicesVector(FlatBufferBuilder builder, Offset<fbRuleDevice>[] data) { builder.StartVector(4, data.Length, 4); for (int i = data.Length - 1; i >= 0; i--) builder.AddOffset(data[i].Value); return builder.EndVector(); }
  /// <summary>
  /// After this the caller adds numElems offsets, last first, and calls builder.EndVector to get
  /// the VectorOffset.
  /// </summary>
  public static void StartRuleDevicesVector(FlatBufferBuilder builder, int numElems) { builder.StartVector(4, numElems, 4); }
  public static void AddDosingRecipeId(FlatBufferBuilder builder, int dosingRecipeId) { builder.AddInt(1, dosingRecipeId, 0); }
  public static void AddDayOfWeek(FlatBufferBuilder builder, fbDayOfWeek dayOfWeek) { builder.AddByte(2, (byte)dayOfWeek, 0); }
  public static void AddStartTime(FlatBufferBuilder builder, int startTime) { builder.AddInt(3, startTime, 0); }
  public static void AddEndTime(FlatBufferBuilder builder, int endTime) { builder.AddInt(4, endTime, 0); }
  public static void AddThrottleFadeIn(FlatBufferBuilder builder, int throttleFadeIn) { builder.AddInt(5, throttleFadeIn, 0); }
  public static void AddThrottleFadeOut(FlatBufferBuilder builder, int throttleFadeOut) { builder.AddInt(6, throttleFadeOut, 0); }
  public static void AddRuleDosingRecipeId(FlatBufferBuilder builder, int ruleDosingRecipeId) { builder.AddInt(7, ruleDosingRecipeId, 0); }
  /// <summary>
  /// EndTable writes the vtable and gives the table's position, wrapped here as a typed offset for
  /// a parent table or for finishing the buffer.
  /// </summary>
  public static Offset<fbSchedule> EndfbSchedule(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<fbSchedule>(o);
  }
}

}
