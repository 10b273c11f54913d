/*
 * Holds shared DataMatrix options and the generation sequence: the base Generate runs, then a byte
 * buffer of BufferSize length is allocated, then the AfterEncode hook runs. Margins are a quiet
 * zone of four modules on each side.
 */
using C1.BarCode;

internal abstract class DataMatrixBarCodeBase : BarCodeEncoderBase
{
   private const int QuietZoneModules = 4;
   public bool UseCompaction;
   public int Columns;
   public byte Margin;
   public bool ShowText;
   public const int NoOptions = 0;

   public virtual int BufferSize
   {
      // Subclasses can override this length, which AllocateBuffer uses.
      get { return 4096; }
   }

   protected override void Generate()
   {
      base.Generate();
      try
      {
         AllocateBuffer();
      }
      catch (BarCodeException)
      {
         // A BarCodeException passes through unchanged, while any other allocation failure becomes
         // a new BarCodeException, so callers see one exception type.
         throw;
      }
      catch
      {
         throw new BarCodeException();
      }
      AfterEncode();
   }

   // DataMatrix
   protected virtual void AllocateBuffer()
   {
      buffer = new byte[BufferSize]; 
   }

   protected virtual void AfterEncode()
   {
   }

   protected override void ApplyMargins()
   {
      // auto quiet zone
      double qz = moduleSize * QuietZoneModules;
      // Four modules on every side; with moduleSize = 2 each margin is 8.
      margins.Left = qz;
      margins.Top = qz;
      margins.Right = qz;
      margins.Bottom = qz;
   }

   public DataMatrixEcc200SymbolSize Ecc200SymbolSize = DataMatrixEcc200SymbolSize.SquareAuto;
   public DataMatrixEcc000_140SymbolSize Ecc000140SymbolSize = DataMatrixEcc000_140SymbolSize.Auto;
   public DataMatrixEcc200EncodingMode Ecc200EncodingMode = DataMatrixEcc200EncodingMode.Auto;
   public DataMatrixEccMode EccMode = DataMatrixEccMode.ECC200;

   protected DataMatrixBarCodeBase()
   {
   }
}
