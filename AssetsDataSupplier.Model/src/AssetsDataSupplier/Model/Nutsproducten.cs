/*
 * Named list of Nutsproduct that adds no members of its own.
 */
using System.Collections.Generic;

namespace AssetsDataSupplier.Model
{
    public class Nutsproducten : List<Nutsproduct>
    {
    }
}
