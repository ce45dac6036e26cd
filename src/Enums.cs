/*
 * Declares enumerations for measurement units, program kinds and dashed line styles.
 */
namespace BelreLio
{
   public enum Units { uNone = -1, uINCH, uMIL, uMM }      // -1 = invalid

   public enum DTProgram { dtNone, dtPattEdit, dtCompEdit, dtSchematic, dtPcb }

   public enum LineType { ltNone = -1, ltDashed, ltDotDashed }

}
