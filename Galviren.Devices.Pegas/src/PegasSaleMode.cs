/*
 * Defines the two sale modes with explicit values 1 and 2, each with a human-readable description.
 */
using System.ComponentModel;

namespace Galviren.Devices.Pegas
{
  public enum PegasSaleMode
  {
    [Description( "Fiskálny mód (normálny predaj)" )]
    Fiscal = 1,
    [Description( "Nefiskálny mód (textový mód)" )]
    NoFiscal = 2
  }
}
