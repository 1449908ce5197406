namespace Quavilor.SecondScreen.MCF
{
    #region MessageSentEventArgs
    /// <summary>
    /// Provides data for the <see cref="McfManager.MessageSent"/>
    /// </summary>
    public sealed class MessageSentEventArgs
    {
        /// <summary>
        /// Gets the Id of sent message.
        /// </summary>
        /// <value>The string representation of Id of sent message.</value>
        public int MessageId { get; private set; }
        /// <summary>
        /// Gets a value that indicates success of sent.
        /// </summary>
        /// <value>true is success, else false</value>
        public bool IsSuccess { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageSentEventArgs"/>.
        /// <param name="messageId">Id of sent message.</param>
        /// <param name="isSuccess">result of sent.</param>
        /// </summary>
        public MessageSentEventArgs(int messageId, bool isSuccess)
        {
            // The id is kept exactly as passed in, so a handler can match it against the id of a
            // message it sent earlier.
            this.MessageId = messageId;
            // A false value means only that this send failed; nothing here retries or reports the
            // cause.
            this.IsSuccess = isSuccess;
        }

    }
    #endregion
}
