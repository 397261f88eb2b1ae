namespace Ralsatra.ApplicationFramework.Internationalization
{
    /// <summary>
    /// A message whose text is fixed when it is made; the host's exceptions read it through
    /// ToString().
    /// </summary>
    public class FixedValueRalsatraMessage
    {
        private readonly string text;

        public FixedValueRalsatraMessage(string text)
        {
            this.text = text;
        }

        public override string ToString()
        {
            return this.text;
        }
    }
}
