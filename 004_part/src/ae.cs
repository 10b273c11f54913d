// The barcode encoder base that DataMatrixBarCodeBase derives from: the generate and margin steps,
// the working buffer, the module size and the quiet-zone margins.
internal abstract class ae
{
   internal byte[] rl;
   internal double m = 1;
   internal Margins af = new Margins();

   protected virtual void Generate()
   {
      rl = null;
   }

   protected virtual void ApplyMargins()
   {
      af.Left = af.Top = af.Right = af.Bottom = 0;
   }

   internal class Margins
   {
      public double Left, Top, Right, Bottom;
   }
}
