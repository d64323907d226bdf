/*
 * Checks the shared dictionary's replication and notifications. Join opens one instance and waits
 * for its Opened event, and Community opens a server at index 0 and clients after it on one port.
 * Record turns each notification into a "key|instance|value|reason|prev" string in a synchronized
 * list that the tests wait on. The tests cover put and update, distinct # keys, subtree deletion,
 * pattern matching and quenching, signals, instance tracking and retrying a failed open.
 */
using System;
using System.Collections;
using Collabrary;
using Xunit;

namespace Tests
{
	public class SharedDictionaryTests
	{
		/// <summary>
		/// An instance opened at url.
		/// </summary>
		static SharedDictionary Join(string url)
		{
			SharedDictionary sd = new SharedDictionary();
			bool opened = false;
			sd.Opened += delegate { opened = true; };
			sd.Open(url);
			Ui.Wait(() => opened);
			return sd;
		}

		/// <summary>
		/// A server and its clients on a free port, all opened.
		/// </summary>
		static SharedDictionary[] Community(int port, int clients)
		{
			SharedDictionary[] sds = new SharedDictionary[clients + 1];
			for (int i = 0; i <= clients; i++)
				sds[i] = Join(i == 0 ? "tcp://*:" + port : "tcp://localhost:" + port);
			return sds;
		}

		static ArrayList Record(Subscription sub)
		{
			ArrayList notes = ArrayList.Synchronized(new ArrayList());
			sub.Notified += delegate(string Key, string instance, object val, SubscriptionNotifyStyle reason, object prev)
			{
				// A null instance is written as empty so every note has five fields.
				notes.Add(Key + "|" + (instance == null ? "" : instance) + "|" + val + "|" + reason + "|" + prev);
			};
			return notes;
		}

		[Fact]
		public void ASetReachesTheOthersWithItsKeyInstanceValueReasonAndPrev() => Ui.Run(delegate
		{
			SharedDictionary[] sds = Community(Ui.Port(), 2);
			Subscription sub = sds[2].Subscribe("/people/*");
			ArrayList notes = Record(sub);
			sds[1]["/people/a"] = "Ann";
			sds[1]["/people/a"] = "Anna";
			Ui.Wait(() => notes.Count == 2);
			// The first set of a key is reported as snsPut with no prev, the second as snsUpdate
			// carrying the old value.
			Assert.Equal("/people/a|" + sds[1].Me + "|Ann|snsPut|", notes[0]);
			Assert.Equal("/people/a|" + sds[1].Me + "|Anna|snsUpdate|Ann", notes[1]);
			Ui.Wait(() => "Anna".Equals(sds[0]["/people/a"]));
			GC.KeepAlive(sub);
		});

		[Fact]
		public void NewChildKeysStayDistinctWhenTwoInstancesAddAtOnce() => Ui.Run(delegate
		{
			SharedDictionary[] sds = Community(Ui.Port(), 2);
			for (int i = 0; i < 5; i++)
			{
				// Each write to member# adds a new key, so five writes from each client make 10
				// entries.
				sds[1]["/groups/g/member#"] = "one";
				sds[2]["/groups/g/member#"] = "two";
			}
			foreach (SharedDictionary sd in sds)
				Ui.Wait(() => { int n = 0; foreach (SDItem item in sd) n++; return n == 10; });
		});

		[Fact]
		public void NullDeletesTheKeyAndThoseBelowAndTellsOfEach() => Ui.Run(delegate
		{
			SharedDictionary[] sds = Community(Ui.Port(), 1);
			sds[0]["/groups/g"] = "G";
			sds[0]["/groups/g/member1"] = "/people/a";
			sds[0]["/groups/gx"] = "other";
			Ui.Wait(() => sds[1].Contains("/groups/gx"));
			Subscription sub = sds[1].Subscribe("/groups/*");
			Subscription below = sds[1].Subscribe("/groups/*/*");
			ArrayList notes = Record(sub);
			ArrayList belowNotes = Record(below);
			sds[0]["/groups/g"] = null;
			// One delete of /groups/g yields a note for it and one for the member key below it,
			// while /groups/gx, which shares the prefix, stays.
			Ui.Wait(() => notes.Count == 1 && belowNotes.Count == 1);
			Assert.Equal("/groups/g|" + sds[0].Me + "||snsDelete|G", notes[0]);
			Assert.Equal("/groups/g/member1|" + sds[0].Me + "||snsDelete|/people/a", belowNotes[0]);
			Assert.False(sds[1].Contains("/groups/g/member1"));
			Assert.True(sds[1].Contains("/groups/gx"));
			GC.KeepAlive(sub);
			GC.KeepAlive(below);
		});

		[Fact]
		public void StarMatchesWithinOnePathSegmentAndQuenchHoldsBack() => Ui.Run(delegate
		{
			SharedDictionary sd = new SharedDictionary();
			Subscription sub = sd.Subscribe("/groups/*");
			ArrayList notes = Record(sub);
			// * spans one path segment, so /groups/a/member1 is not reported and only /groups/a
			// is.
			sd["/groups/a/member1"] = "x";
			sd["/groups/a"] = "A";
			// The dictionary is not opened and the count is checked right after the set, so the
			// note arrives before the setter returns.
			Assert.Equal(1, notes.Count);
			sub.Quench = true;
			sd["/groups/b"] = "B";
			Assert.Equal(1, notes.Count);
			sub.Quench = false;
			// Lifting the quench delivers the held note for /groups/b.
			Assert.Equal(2, notes.Count);
		});

		[Fact]
		public void SignalReachesSubscribersEverywhereAndIsNotStored() => Ui.Run(delegate
		{
			SharedDictionary[] sds = Community(Ui.Port(), 2);
			Subscription[] subs = new Subscription[3];
			ArrayList[] notes = new ArrayList[3];
			for (int i = 0; i < 3; i++)
				notes[i] = Record(subs[i] = sds[i].Subscribe("/x/video"));
			sds[1].Signal("/x/video", "frame", -1, 1F, null);
			foreach (ArrayList n in notes)
				Ui.Wait(() => n.Count == 1);
			// The signal is reported to every subscriber, the sender's own included, as snsUpdate
			// with no prev.
			Assert.Equal("/x/video|" + sds[1].Me + "|frame|snsUpdate|", notes[0][0]);
			foreach (SharedDictionary sd in sds)
				Assert.False(sd.Contains("/x/video"));
			GC.KeepAlive(subs);
		});

		[Fact]
		public void EnteredExitedAndInstancesFollowTheClients() => Ui.Run(delegate
		{
			int port = Ui.Port();
			SharedDictionary[] sds = Community(port, 1);
			ArrayList entered = new ArrayList(), exited = new ArrayList();
			sds[0].Entered += delegate(string instance) { entered.Add(instance); };
			sds[1].Entered += delegate(string instance) { entered.Add(instance); };
			sds[0].Exited += delegate(string instance) { exited.Add(instance); };
			SharedDictionary late = Join("tcp://localhost:" + port);
			Ui.Wait(() => entered.Count == 2);
			// The server and the existing client each report the late instance once.
			Assert.Equal(new object[] { late.Me, late.Me }, entered.ToArray());
			ArrayList ids = new ArrayList();
			foreach (SDItem item in late.Instances)
				ids.Add(item.Value);
			Assert.Equal(new object[] { late.Me, sds[1].Me }, ids.ToArray());
			late.Close();
			Ui.Wait(() => exited.Count == 1);
			Assert.Equal(late.Me, exited[0]);
			Assert.Equal(2, sds[0].Instances.Count);
		});

		[Fact]
		public void OpeningWhereNothingListensClosesAndRetriesTryAgain() => Ui.Run(delegate
		{
			int port = Ui.Port();
			SharedDictionary client = new SharedDictionary();
			ArrayList closes = new ArrayList();
			bool opened = false;
			client.Opened += delegate { opened = true; };
			client.Closed += delegate(string url, bool isServer, bool graceful, ConnectionStatus prevStatus, string details, out int retries)
			{
				closes.Add(graceful);
				// The handler's out value sets the retry count; the later open is expected to
				// succeed by retrying.
				retries = 5;
			};
			client.Open("tcp://localhost:" + port);
			Ui.Wait(() => closes.Count == 1);
			Assert.False((bool)closes[0]);
			// A server opened on the same port gives the retries something to reach.
			new SharedDictionary().Open("tcp://*:" + port);
			Ui.Wait(() => opened);
		});
	}
}
