/*
 * Tests DataMatrixBarCodeBase through a subclass that exposes its protected Generate and
 * ApplyMargins steps and records when AfterEncode runs. Generate sizes the buffer from BufferSize
 * before encoding, and a failed allocation comes out as a BarCodeException with encoding never
 * reached.
 */
using System;
using C1.BarCode;
using Xunit;

public class DataMatrixBarCodeBaseTests
{
    class Encoder : DataMatrixBarCodeBase
    {
        public int Size = 16;
        public bool Encoded;
        public override int BufferSize => Size;
        protected override void AfterEncode() => Encoded = true;
        public void Run() => Generate();
        public void Margins() => ApplyMargins();
    }

    [Fact]
    public void GenerateAllocatesBufferThenEncodes_ApplyMarginsSetsFourModuleQuietZone()
    {
        var e = new Encoder();
        e.Run();
        Assert.Equal(16, e.buffer.Length);
        Assert.True(e.Encoded);

        e.moduleSize = 2;
        e.Margins();
        // Each quiet-zone side is four modules: with moduleSize 2 that is 4 × 2 = 8 on all four
        // sides.
        Assert.Equal(new[] { 8.0, 8, 8, 8 }, new[] { e.margins.Left, e.margins.Top, e.margins.Right, e.margins.Bottom });
    }

    [Fact]
    public void AllocationFailureComesOutAsBarCodeException()
    {
        // An array of length -1 cannot be allocated, so Generate fails before AfterEncode can run.
        var e = new Encoder { Size = -1 };
        Assert.Throws<BarCodeException>(() => e.Run());
        Assert.False(e.Encoded);
    }
}
