/*
 * Holds a name and integer value pair whose ToString returns only the name, so anything that
 * formats it as text shows the name.
 */
namespace QualaTra.P123
{
    public class P123Option
    {
        private string optionName;
        private int optionValue;

        public P123Option(string _name, int _value) { optionName = _name; optionValue = _value; }
        /// <summary>
        /// Same as the other constructor with the arguments in reverse order; the two overloads are
        /// told apart only by parameter type order.
        /// </summary>
        public P123Option(int _value, string _name) { optionName = _name; optionValue = _value; }
        public string Name
        {
            get { return optionName; }
            set { optionName = value; }
        }
        public int Value
        {
            get { return optionValue; }
            set { optionValue = value; }
        }
        public override string ToString()
        {
            return optionName;
        }

    }
}
