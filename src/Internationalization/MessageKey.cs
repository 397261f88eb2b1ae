using System.Resources;

namespace Ralsatra.ApplicationFramework.Internationalization
{
    /// <summary>
    /// Names a message: the resource manager that holds its text, the resource name and the
    /// message number.
    /// </summary>
    public class MessageKey
    {
        private readonly ResourceManager resourceManager;

        private readonly string resourceName;

        private readonly int messageNumber;

        public MessageKey(ResourceManager resourceManager, string resourceName, int messageNumber)
        {
            this.resourceManager = resourceManager;
            this.resourceName = resourceName;
            this.messageNumber = messageNumber;
        }
    }
}
