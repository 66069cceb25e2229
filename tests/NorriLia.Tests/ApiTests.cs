/*
 * Drives the NorriLia server end to end over HTTP. The shared fixture starts the server in this
 * process on a free loopback port and points ApiCommunicator at it. Each test signs fresh users up
 * through the API and then checks accounts, reference lists, courses, calendars, bookings, credit,
 * messages and the update download. Send turns ApiCommunicator's success and error callbacks into
 * one awaited result, and Ok and Refused assert which side answered. ApiCommunicator's credentials
 * are static, so the order of SignIn calls decides which user the server sees for each request.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mime;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using NorriLia.Net;
using NorriLia.Net.Api;
using NorriLia.Poco;
using NorriLiaServer;
using Xunit;

namespace NorriLia.Tests
{
    // The server stand-in, started once in this process on a free port, with a file to serve as
    // the update.
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// A new Guid in the name gives each fixture its own file under the temp folder.
        /// </summary>
        public readonly string UpdateFile = Path.Combine(Path.GetTempPath(), "norrilia-" + Guid.NewGuid().ToString("N") + ".msi");
        readonly WebApplication server;

        public ServerFixture()
        {
            File.WriteAllText(UpdateFile, "setup");
            // Port 0 lets the operating system pick a free port. The listener is stopped at once
            // so the server can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // This is set before the server starts, because every request from the tests reads
            // this static address.
            ApiCommunicator.ApiUrl = "http://127.0.0.1:" + port;
            server = NorriLiaServer.Program.Start(ApiCommunicator.ApiUrl, "--UpdateFile=" + UpdateFile);
        }

        public void Dispose()
        {
            // Blocks until the server has stopped, before its update file is deleted.
            server.StopAsync().Wait();
            File.Delete(UpdateFile);
        }
    }

    // ApiCommunicator's ApiUrl, Username and Password are static: tests that use them share this
    // collection so they never run at the same time.
    [CollectionDefinition("ApiCommunicator")]
    public class ApiCommunicatorCollection : ICollectionFixture<ServerFixture> { }

    [Collection("ApiCommunicator")]
    public class ApiTests
    {
        // The server's seeded teacher, free Monday to Friday 9:00-17:00.
        const string Teacher = "norrilia.teacher";
        /// <summary>
        /// January 2, 2040 is a Monday, so it falls inside the teacher's Monday to Friday hours.
        /// Every booking and blocked hour in these tests falls on this day.
        /// </summary>
        static readonly DateTime Monday = new DateTime(2040, 1, 2);

        readonly ServerFixture server;

        public ApiTests(ServerFixture server)
        {
            this.server = server;
        }

        // SendRequest's callbacks as a task: the filled request, or the refusal's word.
        static async Task<(T Ok, string Error)> Send<T>(T request) where T : class
        {
            // RunContinuationsAsynchronously keeps the awaiting test from resuming inline on the
            // thread that runs the callback. WaitAsync throws TimeoutException after 10 seconds if
            // neither callback fires.
            var done = new TaskCompletionSource<(T, string)>(TaskCreationOptions.RunContinuationsAsynchronously);
            // On success the request comes back with its response filled in, paired with a null
            // error. On failure the request is null and the error is its Content word, such as
            // "unauthorized".
            ApiCommunicator.SendRequest(request, i => done.SetResult((i, null)), e => done.SetResult((null, e.Content)));
            return await done.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

        static async Task<T> Ok<T>(T request) where T : class
        {
            var answer = await Send(request);
            Assert.Null(answer.Error);
            // This uses Same, not Equal: the success callback must hand back the very request
            // object that was sent, filled in place.
            Assert.Same(request, answer.Ok);
            return answer.Ok;
        }

        static async Task<string> Refused<T>(T request) where T : class
        {
            return (await Send(request)).Error;
        }

        static void SignIn(string username, string password = "secret")
        {
            ApiCommunicator.Username = username;
            ApiCommunicator.Password = password;
        }

        // Signs a new user up, then in.
        static async Task<string> SignUp()
        {
            // Ten hex digits of a new Guid keep each signed-up user distinct on the shared server.
            var username = "user." + Guid.NewGuid().ToString("N").Substring(0, 10);
            // Clears the credentials so the sign-up is posted with no user signed in.
            SignIn(null, null);
            await Ok(new PostUser { Username = username, Password = "secret", Firstname = "Jan", Lastname = "Novak", Birthdate = new DateTime(1990, 5, 1), LanguageId1 = 1, CountryId = 1, Timezone = "UTC", TimezoneHours = "0" });
            SignIn(username);
            return username;
        }

        // 60-minute lessons, 3 levels; a PAYPAL one costs 30, so 10 a level.
        static Course CourseOf(string type)
        {
            // Only PAYPAL courses get a full price and only CODE courses get a code; FREE courses
            // have neither.
            return new Course { Name = type + " course", Type = type, CategoryId = 1, LanguageId = 1, AgeRangeId = 1, Length = 60, LevelsCount = 3, MaxStudentsCount = 5, IsActive = true, SignInTimeLimit = 60, SignOutTimeLimit = 60, FullPrice = type == "PAYPAL" ? 30 : (decimal?)null, Currency = "EUR", Code = type == "CODE" ? "open-sesame" : null };
        }

        // A new teacher, left signed in, with one course.
        static async Task<Course> NewTeacherCourse(string type)
        {
            await SignUp();
            // PostCourse comes back holding the created course, whose Id and TeacherId later calls
            // use.
            return (await Ok(new PostCourse { Course = CourseOf(type) })).Course;
        }

        static PostBooking Book(Course course, int halfHour, string code = null)
        {
            // Day and level are always Monday and 1; only the course, the half hour and the code
            // vary.
            return new PostBooking { CourseId = course.Id, DateTime = Monday, Halfhour = halfHour, Level = 1, Code = code };
        }

        static DeleteBooking Unbook(Course course, int halfHour)
        {
            return new DeleteBooking { CourseId = course.Id, DateTime = Monday, Halfhour = halfHour, Level = 1 };
        }

        [Fact]
        public async Task SignUpThenSignInGivesATrialAccount_WrongPasswordAndTakenUsernameFail()
        {
            var username = await SignUp();
            var account = (await Ok(new GetAccount())).Response;
            Assert.Null(account.LicenseTo);
            // A new account has no licence end and a sign-up time less than 30 days ago.
            Assert.True((DateTime.Now - account.SignedUp).TotalDays < 30);

            // A wrong password makes GetAccount fail with unauthorized. Signing up again with the
            // taken username fails with user_exists.
            SignIn(username, "wrong");
            Assert.Equal("unauthorized", await Refused(new GetAccount()));
            Assert.Equal("user_exists", await Refused(new PostUser { Username = username, Password = "other" }));
        }

        [Fact]
        public async Task ReferenceLists()
        {
            await SignUp();
            var categories = (await Ok(new GetCategories())).Categories;
            // The first category has Id -1, and at least one more follows it.
            Assert.Equal(-1, categories[0].Id);
            Assert.True(categories.Count > 1);
            // Languages and countries are compared through ToString, which must give their names.
            Assert.Contains("English", (await Ok(new GetLanguages())).Response.Select(i => i.ToString()));
            Assert.Contains("Germany", (await Ok(new GetCountries())).Response.Select(i => i.ToString()));
        }

        [Fact]
        public async Task CreatedCourseIsListedAndEdited_OthersDoNotSeeItsCode()
        {
            var created = await NewTeacherCourse("CODE");
            var listed = (await Ok(new GetCourses())).Courses.Single(i => i.Id == created.Id);
            // The listing names the signed-in user as teacher and shows the course's code to its
            // own teacher.
            Assert.Equal(ApiCommunicator.Username, listed.TeacherUsername);
            Assert.Equal("open-sesame", listed.Code);

            // The edit form leaves the code empty to keep it.
            listed.Name = "Renamed";
            listed.Code = "";
            await Ok(new PutCourse { Course = listed });
            var edited = (await Ok(new GetCourses())).Courses.Single(i => i.Id == created.Id);
            Assert.Equal("Renamed", edited.Name);
            Assert.Equal("open-sesame", edited.Code);

            await SignUp();
            // Another signed-in user gets the same course back without its code.
            Assert.Null((await Ok(new GetCourses())).Courses.Single(i => i.Id == created.Id).Code);
        }

        [Fact]
        public async Task TrialUserCreatesOneCourse_OnlyItsTeacherEditsIt()
        {
            var course = await NewTeacherCourse("FREE");
            // A trial user's second course is refused with trial_course.
            Assert.Equal("trial_course", await Refused(new PostCourse { Course = CourseOf("FREE") }));

            await SignUp();
            course.Name = "Taken over";
            // Another user sending an edit of this course is refused with not_your_course.
            Assert.Equal("not_your_course", await Refused(new PutCourse { Course = course }));
        }

        [Fact]
        public async Task TeachersCalendar_AndBlockingAnHour()
        {
            await SignUp();
            // The seeded teacher's Id is taken from any of their courses in the listing.
            var teacherId = (await Ok(new GetCourses())).Courses.First(i => i.TeacherUsername == Teacher).TeacherId;
            var calendar = (await Ok(new GetUserCalendar { UserId = teacherId })).Response;
            Assert.Equal("UTC", calendar.TeacherInfo.Timezone);
            // Half hour 34 starts at 16:30 by the mapping the booking tests show, which makes it
            // the last half hour before 17:00.
            Assert.Contains(calendar.TeacherHours, i => i.Day == DayOfWeek.Friday && i.HalfHour == 34);
            // MyUid is the caller's own Id, here the new user's, not the teacher's.
            Assert.NotEqual(teacherId, calendar.MyUid);

            // The block goes on the signed-in user's own calendar, which GetUserCalendar returns
            // when no UserId is given.
            await Ok(new PostBlockedHour { DateTime = Monday, Halfhour = 20 });
            var blocked = Assert.Single((await Ok(new GetUserCalendar())).Response.Blockings);
            Assert.Equal((Monday, 20), (blocked.Date, blocked.HalfHour));
            await Ok(new DeleteBlockedHour { DateTime = Monday, Halfhour = 20 });
            Assert.Empty((await Ok(new GetUserCalendar())).Response.Blockings);
        }

        [Fact]
        public async Task BookAFreeCourse_AndCancelIt()
        {
            var course = await NewTeacherCourse("FREE");
            await SignUp();
            // Booking a FREE course leaves the credit at 0.
            Assert.Equal(0, (await Ok(Book(course, 21))).Credit);

            var calendar = (await Ok(new GetUserCalendar { UserId = course.TeacherId })).Response;
            var lesson = Assert.Single(calendar.Bookings);
            // Half hour n starts (n - 1) × 30 minutes after midnight. So 21 gives 10:00 here, and
            // 30 gives 14:30 in the next test.
            Assert.Equal(Monday.AddHours(10), lesson.Start);
            Assert.Equal(60, lesson.Length);
            // The lesson lists only the booking student, who is also the calendar's reader.
            Assert.Equal(calendar.MyUid, Assert.Single(lesson.Users).UserId);

            await Ok(Unbook(course, 21));
            Assert.Empty((await Ok(new GetUserCalendar { UserId = course.TeacherId })).Response.Bookings);
        }

        [Fact]
        public async Task MyBookings_OfTheStudentAndOfTheTeacher_WhoCancelsForAll()
        {
            var course = await NewTeacherCourse("FREE");
            // Kept so the test can sign back in as the teacher; SignUp then switches to the new
            // student.
            var teacher = ApiCommunicator.Username;
            var student = await SignUp();
            await Ok(Book(course, 30));

            var mine = Assert.Single((await Ok(new GetMyBookings())).Response);
            Assert.True(mine.IsMyBooking);
            // course.Id is a string while the booking's CourseId is an int, hence the parse.
            Assert.Equal((int.Parse(course.Id), course.Name, Monday.AddHours(14.5)), (mine.CourseId, mine.CourseName, mine.Start));

            SignIn(teacher);
            var theirs = Assert.Single((await Ok(new GetMyBookings())).Response);
            Assert.False(theirs.IsMyBooking);
            // The teacher sees the student's booking under the same Id, but not flagged as their
            // own.
            Assert.Equal(mine.Id, theirs.Id);

            // DeleteBookingAll, sent by the teacher, removes the lesson for the student as well.
            await Ok(new DeleteBookingAll { CourseId = course.Id, DateTime = Monday, Halfhour = 30 });
            Assert.Empty((await Ok(new GetMyBookings())).Response);
            SignIn(student);
            Assert.Empty((await Ok(new GetMyBookings())).Response);
        }

        [Fact]
        public async Task MessageAndRefundRequestReachTheTeacher()
        {
            var course = await NewTeacherCourse("PAYPAL");
            await SignUp();
            // UserId is nullable; it is set on a signed-in user's account.
            var me = (await Ok(new GetAccount())).Response.UserId.Value;

            await Ok(new PostMessage { TargetUserId = course.TeacherId, Message = "Please refund." });
            await Ok(new PostRefundRequest { TeacherId = course.TeacherId });
            // Store is the server's state in this process. Messages are kept as sender, target and
            // text, with the target as a long.
            Assert.Contains((me, (long)course.TeacherId, "Please refund."), Store.Messages);
            Assert.Contains((me, course.TeacherId), Store.RefundRequests);
        }

        [Fact]
        public async Task VersionCheck_AndTheUpdateFile()
        {
            using (var http = new HttpClient())
            {
                // With ?chck the endpoint answers with version text. Without it, the endpoint
                // serves the update file's content.
                Assert.Equal("38", await http.GetStringAsync(ApiCommunicator.ApiUrl + "/vrs.php?chck"));

                var update = await http.GetAsync(ApiCommunicator.ApiUrl + "/vrs.php");
                Assert.Equal("setup", await update.Content.ReadAsStringAsync());
                // Parsed as AppUpdater parses it.
                Assert.Equal(Path.GetFileName(server.UpdateFile), new ContentDisposition(update.Content.Headers.ContentDisposition.ToString()).FileName);
            }
        }

        [Fact]
        public async Task BookingIsRefused_BadCode_NoCredit_AlreadyAllocated_FreeHourAllocated()
        {
            var coded = await NewTeacherCourse("CODE");
            var paid = await NewTeacherCourse("PAYPAL");
            var free = await NewTeacherCourse("FREE");
            await SignUp();

            // Order matters here. The two refusals book nothing, so hour 21 is still free for the
            // code booking that follows, which takes 10:00-11:00 for this student.
            Assert.Equal("bad_code", await Refused(Book(coded, 21, "wrong")));
            Assert.Equal("no_credit", await Refused(Book(paid, 21)));
            await Ok(Book(coded, 21, "open-sesame"));
            // 10:30 falls in the 10:00-11:00 lesson just booked.
            Assert.Equal("course_already_allocated", await Refused(Book(free, 22)));

            // The seeded teacher signs in with their own password and is refused hour 21 of the
            // free course with freehour_allocated.
            SignIn(Teacher, "teacher");
            Assert.Equal("freehour_allocated", await Refused(Book(free, 21)));
        }

        [Fact]
        public async Task PaidBookingTakesTheLevelPrice_CancellingGivesItBack()
        {
            var course = await NewTeacherCourse("PAYPAL");
            // FullPrice 30 spread over 3 levels gives 10 a level.
            Assert.Equal(10, course.PricePerLevel);
            var student = await SignUp();
            // Sets the student's credit with this teacher directly in the server's store.
            Store.SetCredit(student, course.TeacherId, 25);

            // 25 - 10 = 15 after booking level 1, and GetCredit reads the same 15. Cancelling adds
            // the 10 back, giving 25.
            Assert.Equal(15, (await Ok(Book(course, 25))).Credit);
            Assert.Equal(15, (await Ok(new GetCredit { TeacherId = course.TeacherId })).Credit);
            Assert.Equal(25, (await Ok(Unbook(course, 25))).Credit);
        }
    }
}
