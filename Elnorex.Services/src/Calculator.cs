/*
 * Multiplies two ints; in an unchecked context an overflowing result wraps around.
 */
namespace Elnorex.Services
{
    public class Calculator
    {
        public int Multiply(int x, int y)
        {
            return x * y;
        }
    }
}
