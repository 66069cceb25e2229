namespace NorriLia.App.Protocol
{
    /// <summary>
    /// Asks the partner for a course; the answer is an Invitation carrying the same CourseId.
    /// </summary>
    [MessageSign("SEENCOURSE")]
    public class HasAnybodySeenMyCourse : Message
    {
        #region Message Members

        private string courseId;

        public string CourseId
        {
            get { return courseId; }
            set { courseId = value; }
        }

        #endregion

        #region Message implementation

        /// <summary>
        /// The whole payload is the course id.
        /// </summary>
        public override void Deserialize(string data)
        {
            CourseId = data;
        }

        public override string Serialize()
        {
            return CourseId;
        }
        #endregion
    }
}
