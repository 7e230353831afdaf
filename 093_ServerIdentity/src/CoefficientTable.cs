/*
 * Holds a private, fixed table of five unsigned integer coefficients.
 */
using System.Security.Cryptography;

internal static class CoefficientTable
{
    private static readonly uint[] _coefficients = [52200625, 614125, 7225, 85, 1];
}
