/*
 * Reads and builds a small table of three 4-byte fields: a module serial number string, a
 * particle-device enum and an unsigned duration. fbModule uses it for its open and close
 * motor-control entries. Like fbModule, it is a view over a shared buffer. Building it requires
 * the serial-number string to be created before the table is opened.
 */
namespace Elnorex.Models.FlatBuffers.Module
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
  public ArraySegment<byte>? GetModuleSerialNumberBytes() { return __p.__vector_as_arraysegment(4); }
  /// <summary>
  /// Stored as a 4-byte int and cast to the enum. A field that was never written reads as
  /// fbParticleDevice.None.
  /// </summary>
  public fbParticleDevice ParticleDevice { get { int o = __p.__offset(6); return o != 0 ? (fbParticleDevice)__p.bb.GetInt(o + __p.bb_pos) : fbParticleDevice.None; } }
  /// <summary>
  /// A stored 0 is indistinguishable from an absent field, because both read as 0.
  /// </summary>
  public uint Duration { get { int o = __p.__offset(8); return o != 0 ? __p.bb.GetUint(o + __p.bb_pos) : (uint)0; } }

  public static Offset<fbMotorControlDevice> CreatefbMotorControlDevice(FlatBufferBuilder builder,
      StringOffset moduleSerialNumberOffset = default(StringOffset),
      fbParticleDevice particleDevice = fbParticleDevice.None,
      uint duration = 0) {
    // All three fields are 4 bytes wide, so the add order does not change padding here. The string
    // offset must be created before StartObject runs.
    builder.StartTable(3);
    fbMotorControlDevice.AddDuration(builder, duration);
    fbMotorControlDevice.AddParticleDevice(builder, particleDevice);
    fbMotorControlDevice.AddModuleSerialNumber(builder, moduleSerialNumberOffset);
    return fbMotorControlDevice.EndfbMotorControlDevice(builder);
  }

  public static void StartfbMotorControlDevice(FlatBufferBuilder builder) { builder.StartTable(3); }
  public static void AddModuleSerialNumber(FlatBufferBuilder builder, StringOffset moduleSerialNumberOffset) { builder.AddOffset(0, moduleSerialNumberOffset.Value, 0); }
  public static void AddParticleDevice(FlatBufferBuilder builder, fbParticleDevice particleDevice) { builder.AddInt(1, (int)particleDevice, 0); }
  public static void AddDuration(FlatBufferBuilder builder, uint duration) { builder.AddUint(2, duration, 0); }
  public static Offset<fbMotorControlDevice> EndfbMotorControlDevice(FlatBufferBuilder builder) {
    int o = builder.EndTable();
    return new Offset<fbMotorControlDevice>(o);
  }
};

}
