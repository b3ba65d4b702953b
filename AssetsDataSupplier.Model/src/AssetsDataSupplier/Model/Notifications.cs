/*
 * Three message lists, each created empty so callers can Add without null checks.
 */
using System.Collections.Generic;

namespace AssetsDataSupplier.Model
{
    public class Notifications
    {
        public List<string> errors = new List<string>();

        public List<string> information = new List<string>();

        public List<string> warning = new List<string>();
    }
}
