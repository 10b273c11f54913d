// Stand-in for the barcode engine's public API (C1.BarCode): the DataMatrix option enums and the
// exception that part 004's DataMatrix encoder base uses.
using System;

namespace C1.BarCode
{
   public enum DataMatrixEcc200SymbolSize { SquareAuto }
   public enum DataMatrixEcc000_140SymbolSize { Auto }
   public enum DataMatrixEcc200EncodingMode { Auto }
   public enum DataMatrixEccMode { ECC200 }

   public class BarCodeException : Exception
   {
      public BarCodeException() : base("The barcode could not be generated.") { }
   }
}
