// Stand-in for the Area730 local notifications plug-in (Area730.Notifications): notifications are scheduled only in memory and never shown.
using System.Collections.Generic;

namespace Area730.Notifications
{
	public class Notification
	{
		internal Notification(int id, string title, string body, long delayMs)
		{
			Id = id;
			Title = title;
			Body = body;
			DelayMs = delayMs;
		}

		public int Id { get; }
		public string Title { get; }
		public string Body { get; }
		public long DelayMs { get; }
	}

	public class NotificationBuilder
	{
		readonly int id;
		readonly string title;
		readonly string body;
		long delayMs;

		public NotificationBuilder(int id, string title, string body)
		{
			this.id = id;
			this.title = title;
			this.body = body;
		}

		public NotificationBuilder setDelay(long delayMs)
		{
			this.delayMs = delayMs;
			return this;
		}

		public Notification build() { return new Notification(id, title, body, delayMs); }
	}

	public static class AndroidNotifications
	{
		static readonly List<Notification> scheduled = new List<Notification>();

		/// <summary>What is scheduled now (no plug-in counterpart; for the host to look at).</summary>
		public static IReadOnlyList<Notification> Scheduled { get { return scheduled; } }

		public static void scheduleNotification(Notification notification) { scheduled.Add(notification); }
		public static void cancelAll() { scheduled.Clear(); }

		/// <summary>Nothing is shown, so there is nothing to clear.</summary>
		public static void clearAll() { }
	}
}
