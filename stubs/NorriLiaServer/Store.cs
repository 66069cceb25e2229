// Stand-in for the NorriLia web service: its data, kept in memory for as long as the server runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using NorriLia.Net.Api;
using NorriLia.Poco;

namespace NorriLiaServer
{
	/// <summary>
	/// A user of the service: what he gave at sign-up and the calendar the service keeps for him.
	/// </summary>
	public class Account
	{
		public int Id;
		public PostUser User;
		public DateTime SignedUp;

		// Licences are sold by the real service's shop; nothing here sets one, so every account
		// is a trial or unlicensed one.
		public DateTime? LicenseTo;

		// The weekly hours the teacher gives lessons in; nothing in the program edits them, so
		// only the seeded teacher has any.
		public List<TimeUnit> FreeHours = new List<TimeUnit>();
		public List<BlockedHour> Blocked = new List<BlockedHour>();
	}

	/// <summary>
	/// A lesson of a course with its students; Id names it in my bookings.
	/// </summary>
	public class Slot
	{
		public int Id;
		public CourseBooking Booking;
	}

	public static class Store
	{
		/// <summary>
		/// The server answers one request at a time; whoever else touches the data takes it too.
		/// </summary>
		public static readonly SemaphoreSlim Gate = new SemaphoreSlim(1);

		public static readonly List<Category> Categories = new List<Category>
		{
			new Category { Id = -1, Name = "All" },
			new Category { Id = 1, Name = "Languages" },
			new Category { Id = 2, Name = "Mathematics" },
			new Category { Id = 3, Name = "Sciences" },
			new Category { Id = 4, Name = "Music" },
			new Category { Id = 5, Name = "Computers" },
			new Category { Id = 6, Name = "Other" }
		};

		public static readonly List<Country> Languages = List("English", "German", "French", "Spanish", "Italian", "Russian", "Czech");

		public static readonly List<Country> Countries = List("Czech Republic", "France", "Germany", "Italy", "Russia", "Spain", "United Kingdom", "United States");

		public static readonly List<Account> Accounts = new List<Account>();
		public static readonly List<Course> Courses = new List<Course>();
		public static readonly List<Slot> Slots = new List<Slot>();
		public static readonly List<(int From, long To, string Text)> Messages = new List<(int, long, string)>();
		public static readonly List<(int From, int TeacherId)> RefundRequests = new List<(int, int)>();

		private static readonly Dictionary<(int User, int Teacher), decimal> credits = new Dictionary<(int, int), decimal>();
		private static int lastId;

		/// <summary>
		/// A teacher to book lessons with: norrilia.teacher / teacher, free Monday to Friday
		/// 9:00-17:00, with a course of each type.
		/// </summary>
		static Store()
		{
			var teacher = SignUp(new PostUser { Username = "norrilia.teacher", Password = "teacher", Firstname = "Anna", Lastname = "Teacher", Timezone = "UTC", LanguageId1 = 1, CountryId = 7 });
			for (var day = DayOfWeek.Monday; day <= DayOfWeek.Friday; day++)
			{
				for (var halfHour = 19; halfHour <= 34; halfHour++)
				{
					teacher.FreeHours.Add(new TimeUnit { Day = day, HalfHour = halfHour });
				}
			}

			AddCourse(teacher, new Course { Name = "English conversation", Description = "Talk about everyday things.", Type = "FREE", CategoryId = 1, LanguageId = 1, AgeRangeId = 1, Length = 60, LevelsCount = 10, MaxStudentsCount = 4, IsActive = true, SignInTimeLimit = 60, SignOutTimeLimit = 1440 });
			AddCourse(teacher, new Course { Name = "Piano for beginners", Description = "From the first notes to simple songs.", Type = "PAYPAL", CategoryId = 4, LanguageId = 1, AgeRangeId = 1, Length = 45, LevelsCount = 10, MaxStudentsCount = 1, HasTrialLevel = true, IsActive = true, FullPrice = 100, Currency = "EUR", PayPalFormAddress = "https://www.paypal.example/norrilia.teacher", SignInTimeLimit = 60, SignOutTimeLimit = 1440 });
			AddCourse(teacher, new Course { Name = "Algebra club", Description = "For students who have the code.", Type = "CODE", Code = "1234", CategoryId = 2, LanguageId = 1, AgeRangeId = 1, Length = 90, LevelsCount = 5, MaxStudentsCount = 8, IsActive = true, SignInTimeLimit = 60, SignOutTimeLimit = 1440 });
		}

		private static List<Country> List(params string[] names)
		{
			return names.Select((name, i) => new Country { Id = i + 1, Name = name }).ToList();
		}

		public static int NewId()
		{
			return ++lastId;
		}

		public static Account SignUp(PostUser user)
		{
			var account = new Account { Id = NewId(), User = user, SignedUp = DateTime.Now };
			Accounts.Add(account);
			return account;
		}

		/// <summary>
		/// The account of an HTTP basic Authorization header, or null.
		/// </summary>
		public static Account SignIn(string authorization)
		{
			if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.Ordinal))
			{
				return null;
			}

			var pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(':', 2);
			return Accounts.FirstOrDefault(i => pair.Length == 2 && i.User.Username == pair[0] && i.User.Password == pair[1]);
		}

		public static void AddCourse(Account teacher, Course course)
		{
			course.Id = NewId().ToString();
			Courses.Add(Fill(teacher, course));
		}

		/// <summary>
		/// Sets what the service decides about a course: its teacher, and the price of a level, a
		/// paid course's price split evenly over its levels.
		/// </summary>
		public static Course Fill(Account teacher, Course course)
		{
			course.TeacherId = teacher.Id;
			course.TeacherUsername = teacher.User.Username;
			course.PricePerLevel = course.Type == "PAYPAL" ? Math.Round(course.FullPrice.GetValueOrDefault() / Math.Max(1, course.LevelsCount), 2) : 0;
			return course;
		}

		public static decimal Credit(int userId, int teacherId)
		{
			decimal credit;
			credits.TryGetValue((userId, teacherId), out credit);
			return credit;
		}

		public static void AddCredit(int userId, int teacherId, decimal amount)
		{
			credits[(userId, teacherId)] = Credit(userId, teacherId) + amount;
		}

		/// <summary>
		/// Credit is bought through the teacher's PayPal form, which is no part of this stand-in,
		/// so every credit is 0 unless a test sets one here, in-process.
		/// </summary>
		public static void SetCredit(string username, int teacherId, decimal credit)
		{
			Gate.Wait();
			try
			{
				credits[(Accounts.Single(i => i.User.Username == username).Id, teacherId)] = credit;
			}
			finally
			{
				Gate.Release();
			}
		}
	}
}
