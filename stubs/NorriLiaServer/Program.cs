// Stand-in for the NorriLia web service: a small working replacement that serves only the calls
// the program makes (NorriLia.Net.ApiCommunicator, and the version check), with its data in
// memory (Store). Start: dotnet run --project stubs/NorriLiaServer -- --urls http://127.0.0.1:5080
// Settings (command line, e.g. --Version=39, or environment): Version, the number vrs.php?chck
// answers (38 by default); UpdateFile, the path of the file vrs.php serves as the update.
// Calls go as ApiCommunicator sends them: api/<name> with the HTTP method of the request class's
// first word; everything but sign-up (and its form's lists) needs HTTP basic auth; a refusal is
// a non-2xx status whose body is the error word the program looks for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Microsoft.Net.Http.Headers;
using NorriLia.Net.Api;
using NorriLia.Poco;

namespace NorriLiaServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Build(args).Run();
		}

		/// <summary>
		/// Starts the server in this process, e.g. for tests; settings as on the command line.
		/// </summary>
		public static WebApplication Start(string url, params string[] settings)
		{
			var app = Build(new[] { "--urls", url }.Concat(settings).ToArray());
			app.Start();
			return app;
		}

		private static WebApplication Build(string[] args)
		{
			var app = WebApplication.CreateBuilder(args).Build();
			var settings = app.Configuration;

			app.Use(async (context, next) =>
			{
				await Store.Gate.WaitAsync();
				try
				{
					var request = context.Request;
					// The sign-up form lists languages and countries before there is an account.
					var signUp = HttpMethods.IsPost(request.Method) && request.Path == "/api/User"
						|| HttpMethods.IsGet(request.Method) && (request.Path == "/api/Languages" || request.Path == "/api/Countries");
					if (request.Path.StartsWithSegments("/api") && !signUp)
					{
						var me = Store.SignIn(request.Headers.Authorization);
						if (me == null)
						{
							context.Response.StatusCode = StatusCodes.Status401Unauthorized;
							await context.Response.WriteAsync("unauthorized");
							return;
						}
						context.Items["me"] = me;
					}
					await next();
				}
				finally
				{
					Store.Gate.Release();
				}
			});

			// The program's start-up check reads the version without signing in.
			app.MapGet("/vrs.php", (HttpContext c) =>
			{
				if (c.Request.Query.ContainsKey("chck"))
				{
					return Results.Text(settings["Version"] ?? "38");
				}
				var file = settings["UpdateFile"];
				if (string.IsNullOrEmpty(file))
				{
					return Refuse(404, "no_update");
				}
				// The updater names the downloaded file by this name's extension.
				c.Response.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = Path.GetFileName(file) }.ToString();
				return Results.File(Path.GetFullPath(file), "application/octet-stream");
			});

			app.MapPost("/api/User", (PostUser r) =>
			{
				if (Store.Accounts.Any(i => i.User.Username == r.Username))
				{
					return Refuse(409, "user_exists");
				}
				Store.SignUp(r);
				return Done();
			});

			app.MapGet("/api/Account", (HttpContext c) =>
			{
				var me = Me(c);
				return Results.Ok(new GetAccount { Response = new UserInfo { UserId = me.Id, Timezone = me.User.Timezone, SignedUp = me.SignedUp, LicenseTo = me.LicenseTo } });
			});

			app.MapGet("/api/Categories", () => Results.Ok(new GetCategories { Categories = Store.Categories }));
			app.MapGet("/api/Languages", () => Results.Ok(new GetLanguages { Response = Store.Languages }));
			app.MapGet("/api/Countries", () => Results.Ok(new GetCountries { Response = Store.Countries }));

			#region Courses

			app.MapGet("/api/Courses", (HttpContext c) =>
			{
				var me = Me(c);
				return Results.Ok(new GetCourses { Courses = Store.Courses.Select(i => i.TeacherId == me.Id ? i : WithoutCode(i)).ToList() });
			});

			app.MapPost("/api/Course", (PostCourse r, HttpContext c) =>
			{
				var me = Me(c);
				var licensed = me.LicenseTo >= DateTime.Now;
				if (!licensed && Store.Courses.Any(i => i.TeacherId == me.Id))
				{
					return Refuse(403, "trial_course");
				}
				Store.AddCourse(me, r.Course);
				return Results.Ok(r);
			});

			app.MapPut("/api/Course", (PutCourse r, HttpContext c) =>
			{
				var me = Me(c);
				var old = Store.Courses.FirstOrDefault(i => i.Id == r.Course.Id);
				if (old == null)
				{
					return Refuse(404, "no_course");
				}
				if (old.TeacherId != me.Id)
				{
					return Refuse(403, "not_your_course");
				}
				// The form asks for a code only for a new course: left empty, the old one stays.
				if (old.Type == "CODE" && string.IsNullOrWhiteSpace(r.Course.Code))
				{
					r.Course.Code = old.Code;
				}
				Store.Courses[Store.Courses.IndexOf(old)] = Store.Fill(me, r.Course);
				return Results.Ok(r);
			});

			#endregion

			#region Calendar and bookings

			app.MapGet("/api/UserCalendar", (int userId, HttpContext c) =>
			{
				var me = Me(c);
				var user = userId == 0 ? me : Store.Accounts.FirstOrDefault(i => i.Id == userId);
				if (user == null)
				{
					return Refuse(404, "no_user");
				}
				return Results.Ok(new GetUserCalendar
				{
					UserId = userId,
					Response = new UserCalendar
					{
						MyUid = me.Id,
						TeacherInfo = new UserInfo { UserId = user.Id, Timezone = user.User.Timezone },
						TeacherHours = user.FreeHours,
						Bookings = Store.Slots.Where(i => TeacherOf(i) == user.Id).Select(i => i.Booking).ToList(),
						Blockings = user.Blocked
					}
				});
			});

			app.MapPost("/api/BlockedHour", (PostBlockedHour r, HttpContext c) =>
			{
				var me = Me(c);
				if (!me.Blocked.Any(i => i.Date == r.DateTime.Date && i.HalfHour == r.Halfhour))
				{
					me.Blocked.Add(new BlockedHour { Date = r.DateTime.Date, HalfHour = r.Halfhour });
				}
				return Done();
			});

			app.MapDelete("/api/BlockedHour", ([FromBody] DeleteBlockedHour r, HttpContext c) =>
			{
				Me(c).Blocked.RemoveAll(i => i.Date == r.DateTime.Date && i.HalfHour == r.Halfhour);
				return Done();
			});

			app.MapGet("/api/Credit", (int teacherId, HttpContext c) => Results.Ok(new GetCredit { TeacherId = teacherId, Credit = Store.Credit(Me(c).Id, teacherId) }));

			app.MapPost("/api/Booking", (PostBooking r, HttpContext c) =>
			{
				var me = Me(c);
				var course = Store.Courses.FirstOrDefault(i => i.Id == r.CourseId);
				if (course == null)
				{
					return Refuse(404, "no_course");
				}
				var lesson = new CourseBooking { CourseId = course.Id, CourseName = course.Name, DateTime = r.DateTime.Date, HalfHour = r.Halfhour, Length = course.Length, Level = r.Level, Users = new List<UserInfo>() };
				var end = lesson.Start.AddMinutes(lesson.Length);

				if (course.Type == "CODE" && r.Code != course.Code)
				{
					return Refuse(403, "bad_code");
				}
				if (course.Type == "PAYPAL" && Store.Credit(me.Id, course.TeacherId) < course.PricePerLevel)
				{
					return Refuse(402, "no_credit");
				}
				if (Store.Slots.Any(i => IsIn(me, i) && i.Booking.Start < end && lesson.Start < i.Booking.Start.AddMinutes(i.Booking.Length)))
				{
					return Refuse(409, "course_already_allocated");
				}
				// A teacher's own free hours are kept for his students.
				for (var t = lesson.Start; t < end; t = t.AddMinutes(30))
				{
					if (me.FreeHours.Any(i => i.Day == t.DayOfWeek && i.HalfHour == t.Hour * 2 + t.Minute / 30 + 1))
					{
						return Refuse(409, "freehour_allocated");
					}
				}

				var slot = FindSlot(r.CourseId, r.DateTime, r.Halfhour, r.Level);
				if (slot == null)
				{
					slot = new Slot { Id = Store.NewId(), Booking = lesson };
					Store.Slots.Add(slot);
				}
				slot.Booking.Users.Add(new UserInfo { UserId = me.Id });
				if (course.Type == "PAYPAL")
				{
					Store.AddCredit(me.Id, course.TeacherId, -course.PricePerLevel);
				}
				r.Credit = Store.Credit(me.Id, course.TeacherId);
				return Results.Ok(r);
			});

			app.MapDelete("/api/Booking", ([FromBody] DeleteBooking r, HttpContext c) =>
			{
				var me = Me(c);
				var slot = FindSlot(r.CourseId, r.DateTime, r.Halfhour, r.Level);
				if (slot == null || !IsIn(me, slot))
				{
					return Refuse(404, "no_booking");
				}
				Cancel(slot, me.Id);
				r.Credit = Store.Credit(me.Id, TeacherOf(slot));
				return Results.Ok(r);
			});

			// The teacher cancels the lesson at that time for all its students, at every level.
			app.MapDelete("/api/BookingAll", ([FromBody] DeleteBookingAll r, HttpContext c) =>
			{
				var course = Store.Courses.FirstOrDefault(i => i.Id == r.CourseId);
				if (course == null)
				{
					return Refuse(404, "no_course");
				}
				if (course.TeacherId != Me(c).Id)
				{
					return Refuse(403, "not_your_course");
				}
				foreach (var slot in Store.Slots.Where(i => i.Booking.CourseId == r.CourseId && i.Booking.DateTime == r.DateTime.Date && i.Booking.HalfHour == r.Halfhour).ToList())
				{
					foreach (var user in slot.Booking.Users.ToList())
					{
						Cancel(slot, user.UserId.Value);
					}
				}
				return Done();
			});

			app.MapGet("/api/MyBookings", (HttpContext c) =>
			{
				var me = Me(c);
				return Results.Ok(new GetMyBookings
				{
					Response = Store.Slots.Where(i => IsIn(me, i) || TeacherOf(i) == me.Id).Select(i => new Booking
					{
						Id = i.Id,
						CourseId = int.Parse(i.Booking.CourseId),
						CourseName = i.Booking.CourseName,
						DateTime = i.Booking.DateTime,
						HalfHour = i.Booking.HalfHour,
						CourseLength = i.Booking.Length,
						Level = i.Booking.Level,
						IsMyBooking = IsIn(me, i)
					}).ToList()
				});
			});

			#endregion

			#region Messages

			// The real service mails these on; here they are only kept.
			app.MapPost("/api/Message", (PostMessage r, HttpContext c) =>
			{
				if (!Store.Accounts.Any(i => i.Id == r.TargetUserId))
				{
					return Refuse(404, "no_user");
				}
				Store.Messages.Add((Me(c).Id, r.TargetUserId, r.Message));
				return Done();
			});

			app.MapPost("/api/RefundRequest", (PostRefundRequest r, HttpContext c) =>
			{
				if (!Store.Accounts.Any(i => i.Id == r.TeacherId))
				{
					return Refuse(404, "no_user");
				}
				Store.RefundRequests.Add((Me(c).Id, r.TeacherId));
				return Done();
			});

			#endregion

			return app;
		}

		private static Account Me(HttpContext context)
		{
			return (Account)context.Items["me"];
		}

		private static IResult Refuse(int status, string word)
		{
			return Results.Text(word, "text/plain", null, status);
		}

		/// <summary>
		/// A success with nothing to fill in.
		/// </summary>
		private static IResult Done()
		{
			return Results.Ok(new object());
		}

		private static bool IsIn(Account user, Slot slot)
		{
			return slot.Booking.Users.Any(i => i.UserId == user.Id);
		}

		private static int TeacherOf(Slot slot)
		{
			return Store.Courses.First(i => i.Id == slot.Booking.CourseId).TeacherId;
		}

		private static Slot FindSlot(string courseId, DateTime date, int halfHour, int level)
		{
			return Store.Slots.FirstOrDefault(i => i.Booking.CourseId == courseId && i.Booking.DateTime == date.Date && i.Booking.HalfHour == halfHour && i.Booking.Level == level);
		}

		/// <summary>
		/// Takes the user out of the lesson, and gives a paid level's price back.
		/// </summary>
		private static void Cancel(Slot slot, int userId)
		{
			var course = Store.Courses.First(i => i.Id == slot.Booking.CourseId);
			slot.Booking.Users.RemoveAll(i => i.UserId == userId);
			if (slot.Booking.Users.Count == 0)
			{
				Store.Slots.Remove(slot);
			}
			if (course.Type == "PAYPAL")
			{
				Store.AddCredit(userId, course.TeacherId, course.PricePerLevel);
			}
		}

		/// <summary>
		/// Another teacher's course is listed without its code.
		/// </summary>
		private static Course WithoutCode(Course course)
		{
			var copy = JsonSerializer.Deserialize<Course>(JsonSerializer.Serialize(course));
			copy.Code = null;
			return copy;
		}
	}
}
