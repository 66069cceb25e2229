/*
 * Invites a user into a named session on a board, sending session, target user, board, course id
 * and all participant handles as one ';'-separated line with the handles joined by '/'.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorriLia.App.Protocol
{
    [MessageSign("INVITATION")]
    public class Invitation : Message
    {
		public Invitation() : base()
		{
			// Starting with an empty list lets Serialize join the users before any are added.
			AllUsers = new List<string>();
		}

		#region Message Members
		
		private string sessionName;
		private string targetUser;
		private string boardName;
		private string courseId;
		private List<string> allUsers;


		/// <summary>
		/// Session name
		/// </summary>
		public string SessionName
		{
			get { return sessionName; }
			set { sessionName = value; }
		}
		/// <summary>
		/// userHandle
		/// </summary>
		public string TargetUser
		{
			get { return targetUser; }
			set { targetUser = value; }
		}

		public string BoardName
		{
			get { return boardName; }
			set { boardName = value; }
		}

		public string CourseId
		{
			get { return courseId; }
			set { courseId = value; }
		}

		/// <summary>
		/// UserHandles
		/// </summary>
		public List<string> AllUsers
		{
			get { return allUsers; }
			set { allUsers = value; }
		}


		#endregion

		#region Message implementation

		public override void Deserialize(string data)
		{
			// Format: SESSIONNAME;TARGETUSER;BOARDNAME;COURSEID;user1/user2/user3 ...
			SessionName = data;

			string[] datas = data.Split(new char[] { ';' });
			SessionName = datas[0];
			TargetUser = datas[1];
			// Board names may hold ';', so Serialize swaps it for a marker text and this line
			// swaps it back; the other fields are split as they are.
			BoardName = datas[2].Replace("###@###--", ";");
			CourseId = datas[3];
			string[] users = datas[4].Split(new char[] { '/' });
			AllUsers = users.ToList();
		}

		public override string Serialize()
		{
			// A null CourseId is written as empty and read back as an empty string; users "a" and
			// "b" become "a/b".
			return string.Format("{0};{1};{2};{3};{4}",
					SessionName,
					TargetUser,
					BoardName.Replace(";", "###@###--"),
					CourseId ?? "",
					string.Join("/", AllUsers));
		}
		#endregion
	}
}
