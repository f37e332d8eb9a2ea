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

}
