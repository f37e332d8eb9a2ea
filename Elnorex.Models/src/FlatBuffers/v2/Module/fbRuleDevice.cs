using System;
using Google.FlatBuffers;

namespace Elnorex.Models.FlatBuffers.v2.Module
{

using global::System;
using global::Google.FlatBuffers;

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

}
