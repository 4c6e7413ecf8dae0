/*
 * Decimal comparisons treat values closer than a precision as equal and otherwise fall back to
 * ordinary ordering; GetConditionText gives each Condition's operator symbol.
 */
using System;

namespace Utils {
    public class FuzzyComparison {
        public static Boolean Equals(decimal lhs, decimal rhs, decimal prec = 0.009M) { return ConditionIsTrue(Condition.EQ, lhs, rhs, prec); }

        /// <summary>
        /// A difference strictly below prec counts as equal, so GT and LT are false and GE and LE
        /// are true; e.g. 1.005 against 1.000 with prec 0.009 gives GT false and GE true.
        /// </summary>
        public static Boolean ConditionIsTrue(Condition condition, decimal lhs, decimal rhs, decimal prec = 0.009M) {
            switch (condition) {
                case Condition.EQ: return (Math.Abs(lhs - rhs) < prec);
                case Condition.GT: if (Math.Abs(lhs - rhs) < prec) return false; else return (lhs > rhs);
                case Condition.GE: if (Math.Abs(lhs - rhs) < prec) return true; else return (lhs >= rhs);
                case Condition.LT: if (Math.Abs(lhs - rhs) < prec) return false; else return (lhs < rhs);
                case Condition.LE: if (Math.Abs(lhs - rhs) < prec) return true; else return (lhs <= rhs);
            }
            // Reached only for a value outside the five defined conditions.
            return false;
        }

        public static string GetConditionText(FuzzyComparison.Condition cond) {
            switch (cond) {
                case FuzzyComparison.Condition.EQ: return "=";
                case FuzzyComparison.Condition.GT: return ">";
                case FuzzyComparison.Condition.GE: return ">=";
                case FuzzyComparison.Condition.LT: return "<";
                case FuzzyComparison.Condition.LE: return "<=";
            }
            // Undefined condition values get "?".
            return "?";
        }

        public enum Condition {
            /// <summary> equal </summary>
            EQ
            ,
            /// <summary> greater </summary>
            GT
            ,
            /// <summary> greater or equal </summary>
            GE
            ,
            /// <summary> lower </summary>
            LT
            ,
            /// <summary> lower or equal </summary>
            LE
        }
    }
}
