// The barcode encoder base that DataMatrixBarCodeBase derives from: the generate and margin steps,
// the working buffer, the module size and the quiet-zone margins.
internal abstract class BarCodeEncoderBase
{
   internal byte[] buffer;
   internal double moduleSize = 1;
   internal Margins margins = new Margins();

   protected virtual void Generate()
   {
      buffer = null;
   }

   protected virtual void ApplyMargins()
   {
      margins.Left = margins.Top = margins.Right = margins.Bottom = 0;
   }

   internal class Margins
   {
      public double Left, Top, Right, Bottom;
   }
}
