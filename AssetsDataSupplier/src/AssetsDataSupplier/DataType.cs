/*
 * Enumerates four value kinds: string, integer, double and boolean.
 */
using System;

#pragma warning disable IDE0066

namespace AssetsDataSupplier
{
  enum DataType
  {
    String,
    Int,
    Double,
    Bool
  }
}
