/*
 * Pairs a language's native name with its code as two unvalidated, settable strings.
 */
using System;

namespace NorriLia.WPF.Windows {
    public class Lng {
        public String NativeName { get; set; }
        public String Code { get; set; }
    }
}
