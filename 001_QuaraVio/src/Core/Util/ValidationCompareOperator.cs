/*
 * Comparison operators for validation: none, equal, not equal, and four ordering comparisons.
 */
namespace QuaraVio.Core.Util
{
    public enum ValidationCompareOperator
    {
        None,
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanEqual,
        LessThan,
        LessThanEqual
    }
}
