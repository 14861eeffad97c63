public enum CalculatorActions
{
}
