// Stand-in for the native Collabrary library's shared dictionary, which these machines cannot have.
// It does the real work between processes: one instance serves over TCP, the others connect to it,
// and every change is applied locally, then at the server, which passes it on to the others.
namespace Collabrary {
    using System;
    using System.Collections;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows.Forms;
    
    
    public enum SubscriptionNotifyStyle {
        
        snsPut = 0,
        
        snsUpdate = 1,
        
        snsDelete = 2,
    }
    
    public delegate void SubscriptionEvents_NotifiedEventHandler(string Key, string instance, object val, SubscriptionNotifyStyle reason, object prev);
    
    public delegate void SharedDictionaryEvents_OpenedEventHandler(string url, bool isServer);
    
    public delegate void SharedDictionaryEvents_ClosedEventHandler(string url, bool isServer, bool graceful, ConnectionStatus prevStatus, string details, out int retries);
    
    public delegate void SharedDictionaryEvents_EnteredEventHandler(string instance);
    
    public delegate void SharedDictionaryEvents_ExitedEventHandler(string instance);
    
    /// <summary>
    /// A value of named fields that crosses the wire.
    /// </summary>
    [Serializable]
    public class Struct {
        
        private Hashtable fields = new Hashtable();
        
        public object this[string name] {
            get { return fields[name]; }
            set { fields[name] = value; }
        }
    }
    
    public class SDItem {
        
        private string key;
        
        private object value;
        
        public SDItem(string key, object value) {
            this.key = key;
            this.value = value;
        }
        
        public string Key {
            get { return key; }
        }
        
        public object Value {
            get { return value; }
        }
    }
    
    /// <summary>
    /// Tells of the changes to the keys that match its pattern; "*" matches any run of characters
    /// but "/".
    /// </summary>
    public class Subscription {
        
        private Regex pattern;
        
        private bool quench;
        
        private ArrayList held = new ArrayList();
        
        public event SubscriptionEvents_NotifiedEventHandler Notified;
        
        internal Subscription(string pattern) {
            this.pattern = new Regex("^" + Regex.Escape(pattern).Replace("\\*", "[^/]*") + "$");
        }
        
        internal bool Matches(string key) {
            return pattern.IsMatch(key);
        }
        
        /// <summary>
        /// While true, notifications are held back; setting it false hands them on in order.
        /// </summary>
        public bool Quench {
            get { return quench; }
            set {
                object[] waiting;
                lock (held) {
                    quench = value;
                    if (quench)
                        return;
                    waiting = held.ToArray();
                    held.Clear();
                }
                foreach (object[] note in waiting)
                    Notify(note);
            }
        }
        
        internal void Notify(object[] note) {
            lock (held) {
                if (quench) {
                    held.Add(note);
                    return;
                }
            }
            SubscriptionEvents_NotifiedEventHandler handler = Notified;
            if (handler != null)
                handler((string)note[0], (string)note[1], note[2], (SubscriptionNotifyStyle)note[3], note[4]);
        }
    }
    
    [Serializable]
    internal class Message {
        
        public string Kind;
        
        public string Key;
        
        public object Value;
        
        public string Instance;
        
        public int Number;
        
        public Hashtable Entries;
        
        public ArrayList Instances;
    }
    
    /// <summary>
    /// One TCP connection; each message goes as its length, then its serialized bytes.
    /// </summary>
    internal class Link {
        
        public string Id;
        
        private TcpClient client;
        
        private NetworkStream stream;
        
        public Link(TcpClient client) {
            this.client = client;
            stream = client.GetStream();
        }
        
        public void Send(Message message) {
            MemoryStream bytes = new MemoryStream();
            new BinaryFormatter().Serialize(bytes, message);
            try {
                lock (this) {
                    stream.Write(BitConverter.GetBytes((int)bytes.Length), 0, 4);
                    stream.Write(bytes.GetBuffer(), 0, (int)bytes.Length);
                }
            }
            catch (Exception) {
                // The reader notices the lost connection.
            }
        }
        
        /// <summary>
        /// The next message, or null once the other side has closed.
        /// </summary>
        public Message Receive() {
            try {
                byte[] length = Read(4);
                if (length == null)
                    return null;
                byte[] bytes = Read(BitConverter.ToInt32(length, 0));
                if (bytes == null)
                    return null;
                return (Message)new BinaryFormatter().Deserialize(new MemoryStream(bytes));
            }
            catch (Exception) {
                return null;
            }
        }
        
        private byte[] Read(int count) {
            byte[] bytes = new byte[count];
            for (int done = 0; done < count; ) {
                int read = stream.Read(bytes, done, count - done);
                if (read <= 0)
                    return null;
                done += read;
            }
            return bytes;
        }
        
        /// <summary>
        /// Sends what is written, then tells the other side that nothing more comes.
        /// </summary>
        public void Shutdown() {
            try {
                client.Client.Shutdown(SocketShutdown.Send);
            }
            catch (Exception) {
            }
        }
        
        public void Close() {
            client.Close();
        }
    }
    
    public class SharedDictionary : IEnumerable {
        
        private Hashtable entries = new Hashtable();
        
        private ArrayList subscriptions = new ArrayList();
        
        private ArrayList instances = new ArrayList();
        
        private ArrayList links = new ArrayList();
        
        private SynchronizationContext context;
        
        private TcpListener listener;
        
        private string me;
        
        private string server;
        
        private string url;
        
        private bool isServer;
        
        private bool closing;
        
        private int retriesLeft;
        
        private int number;
        
        private int clients;
        
        private int lastChild;
        
        private ConnectionStatus status = ConnectionStatus.Closed;
        
        public event SharedDictionaryEvents_OpenedEventHandler Opened;
        
        public event SharedDictionaryEvents_ClosedEventHandler Closed;
        
        public event SharedDictionaryEvents_EnteredEventHandler Entered;
        
        public event SharedDictionaryEvents_ExitedEventHandler Exited;
        
        public SharedDictionary() {
            me = "/instances/" + NewGuid();
            context = SynchronizationContext.Current;
        }
        
        public string Me {
            get { return me; }
        }
        
        public string Server {
            get { return server; }
        }
        
        public ConnectionStatus Status {
            get { return status; }
        }
        
        public string AccountName {
            get { return Environment.UserName; }
        }
        
        public string MachineName {
            get { return Environment.MachineName; }
        }
        
        public string NewGuid() {
            return Guid.NewGuid().ToString();
        }
        
        public bool Contains(string key) {
            lock (this)
                return entries.ContainsKey(key);
        }
        
        /// <summary>
        /// Null deletes the key and every key below it; a key ending in "#" names a new child.
        /// Setting the value that the key already holds changes nothing.
        /// </summary>
        public object this[string key] {
            get {
                lock (this)
                    return entries[key];
            }
            set {
                ArrayList notes;
                lock (this) {
                    if (value != null && value.Equals(entries[key]))
                        return;
                    if (key.EndsWith("#")) {
                        string parent = key.Substring(0, key.Length - 1);
                        do
                            key = parent + (++lastChild * 1000 + number % 1000);
                        while (entries.ContainsKey(key));
                    }
                    notes = Put(key, value);
                    Send(null, "set", key, value, me);
                }
                Notify(notes, me);
            }
        }
        
        public IEnumerator GetEnumerator() {
            ArrayList items = new ArrayList();
            lock (this)
                foreach (DictionaryEntry entry in entries)
                    items.Add(new SDItem((string)entry.Key, entry.Value));
            return items.GetEnumerator();
        }
        
        /// <summary>
        /// This instance and the clients connected now; a client does not list the server.
        /// </summary>
        public ICollection Instances {
            get {
                ArrayList items = new ArrayList();
                lock (this) {
                    items.Add(new SDItem(me, me));
                    foreach (string instance in instances)
                        items.Add(new SDItem(instance, instance));
                }
                return items;
            }
        }
        
        public Subscription Subscribe(string pattern) {
            Subscription subscription = new Subscription(pattern);
            lock (this)
                subscriptions.Add(new WeakReference(subscription));
            return subscription;
        }
        
        /// <summary>
        /// Hands value to the subscriptions on key at every instance without storing it.
        /// </summary>
        public void Signal(string key, object value, int priority, float lifetime, object reserved) {
            lock (this)
                Send(null, "signal", key, value, me);
            Notify(Note(key, value, SubscriptionNotifyStyle.snsUpdate, null), me);
        }
        
        public void Open(string url) {
            this.url = url;
            closing = false;
            status = ConnectionStatus.Opening;
            string address = url.Substring(url.IndexOf("://") + 3);
            int colon = address.LastIndexOf(':');
            string host = address.Substring(0, colon);
            int port = Port(address.Substring(colon + 1));
            isServer = host == "*";
            Thread thread = new Thread(delegate() {
                if (isServer)
                    Serve(port);
                else
                    Connect(host, port);
            });
            thread.IsBackground = true;
            thread.Start();
        }
        
        /// <summary>
        /// A port given by name becomes the same number on every machine.
        /// </summary>
        private static int Port(string name) {
            int port;
            if (int.TryParse(name, out port))
                return port;
            foreach (char c in name)
                port = (port * 31 + c) % 10000;
            return 50000 + port;
        }
        
        public void Close() {
            ArrayList open;
            lock (this) {
                closing = true;
                status = ConnectionStatus.Closing;
                open = new ArrayList(links);
                links.Clear();
                instances.Clear();
                if (listener != null)
                    listener.Stop();
                listener = null;
            }
            foreach (Link link in open) {
                link.Shutdown();
                link.Close();
            }
            Dispatch(delegate { RaiseClosed(true, ""); });
        }
        
        private void Serve(int port) {
            TcpListener listening = new TcpListener(IPAddress.Any, port);
            try {
                listening.Start();
            }
            catch (Exception e) {
                Fail(e.Message);
                return;
            }
            lock (this)
                listener = listening;
            Dispatch(delegate {
                server = me;
                number = 0;
                status = ConnectionStatus.Opened;
                if (Opened != null)
                    Opened(url, true);
            });
            while (true) {
                TcpClient client;
                try {
                    client = listening.AcceptTcpClient();
                }
                catch (Exception) {
                    return;
                }
                Thread thread = new Thread(delegate() { ServeClient(new Link(client)); });
                thread.IsBackground = true;
                thread.Start();
            }
        }
        
        private void ServeClient(Link link) {
            Message hello = link.Receive();
            if (hello == null) {
                link.Close();
                return;
            }
            link.Id = hello.Instance;
            Dispatch(delegate {
                lock (this) {
                    if (closing)
                        return;
                    Message welcome = new Message();
                    welcome.Kind = "welcome";
                    welcome.Instance = me;
                    welcome.Number = ++clients;
                    welcome.Entries = (Hashtable)entries.Clone();
                    welcome.Instances = new ArrayList(instances);
                    link.Send(welcome);
                    Send(null, "entered", null, null, link.Id);
                    links.Add(link);
                    instances.Add(link.Id);
                }
                if (Entered != null)
                    Entered(link.Id);
            });
            Receive(link);
            Dispatch(delegate {
                lock (this) {
                    if (!links.Contains(link))
                        return;
                    links.Remove(link);
                    instances.Remove(link.Id);
                    Send(null, "exited", null, null, link.Id);
                }
                if (Exited != null)
                    Exited(link.Id);
            });
        }
        
        private void Connect(string host, int port) {
            Link link;
            Message welcome;
            try {
                link = new Link(new TcpClient(host, port));
                Message hello = new Message();
                hello.Kind = "hello";
                hello.Instance = me;
                link.Send(hello);
                welcome = link.Receive();
                if (welcome == null)
                    throw new IOException("The server closed the connection.");
            }
            catch (Exception e) {
                Fail(e.Message);
                return;
            }
            Dispatch(delegate {
                lock (this) {
                    entries = welcome.Entries;
                    instances = welcome.Instances;
                    server = welcome.Instance;
                    number = welcome.Number;
                    links.Add(link);
                    status = ConnectionStatus.Opened;
                }
                retriesLeft = 0;
                if (Opened != null)
                    Opened(url, false);
            });
            Receive(link);
            Dispatch(delegate {
                lock (this) {
                    if (!links.Contains(link))
                        return;
                    links.Clear();
                    instances.Clear();
                }
                Fail("The connection to the server was lost.");
            });
        }
        
        /// <summary>
        /// Hands each message from the link on until the other side closes.
        /// </summary>
        private void Receive(Link link) {
            for (Message message = link.Receive(); message != null; message = link.Receive()) {
                Message received = message;
                Dispatch(delegate { Handle(link, received); });
            }
            link.Close();
        }
        
        /// <summary>
        /// A message from another instance; the server passes it on to the other clients.
        /// </summary>
        private void Handle(Link from, Message message) {
            ArrayList notes = null;
            lock (this) {
                if (!links.Contains(from))
                    return;
                if (isServer && message.Kind != "entered" && message.Kind != "exited")
                    Send(from, message.Kind, message.Key, message.Value, message.Instance);
                if (message.Kind == "set")
                    notes = Put(message.Key, message.Value);
                else if (message.Kind == "signal")
                    notes = Note(message.Key, message.Value, SubscriptionNotifyStyle.snsUpdate, null);
                else if (message.Kind == "entered")
                    instances.Add(message.Instance);
                else if (message.Kind == "exited")
                    instances.Remove(message.Instance);
            }
            if (notes != null)
                Notify(notes, message.Instance);
            else if (message.Kind == "entered" && Entered != null)
                Entered(message.Instance);
            else if (message.Kind == "exited" && Exited != null)
                Exited(message.Instance);
        }
        
        /// <summary>
        /// Sends to the server, or at the server to every client but the one it came from.
        /// </summary>
        private void Send(Link except, string kind, string key, object value, string instance) {
            Message message = new Message();
            message.Kind = kind;
            message.Key = key;
            message.Value = value;
            message.Instance = instance;
            foreach (Link link in links)
                if (link != except)
                    link.Send(message);
        }
        
        private ArrayList Put(string key, object value) {
            object prev = entries[key];
            if (value != null) {
                entries[key] = value;
                return Note(key, value, prev == null ? SubscriptionNotifyStyle.snsPut : SubscriptionNotifyStyle.snsUpdate, prev);
            }
            ArrayList below = new ArrayList();
            foreach (string existing in entries.Keys)
                if (existing == key || existing.StartsWith(key + "/"))
                    below.Add(existing);
            below.Sort();
            below.Reverse();
            ArrayList notes = new ArrayList();
            foreach (string existing in below) {
                notes.AddRange(Note(existing, null, SubscriptionNotifyStyle.snsDelete, entries[existing]));
                entries.Remove(existing);
            }
            return notes;
        }
        
        private static ArrayList Note(string key, object value, SubscriptionNotifyStyle reason, object prev) {
            ArrayList notes = new ArrayList();
            notes.Add(new object[] { key, null, value, reason, prev });
            return notes;
        }
        
        private void Notify(ArrayList notes, string instance) {
            ArrayList live = new ArrayList();
            lock (this) {
                for (int i = subscriptions.Count - 1; i >= 0; i--) {
                    Subscription subscription = (Subscription)((WeakReference)subscriptions[i]).Target;
                    if (subscription == null)
                        subscriptions.RemoveAt(i);
                    else
                        live.Insert(0, subscription);
                }
            }
            foreach (object[] note in notes) {
                note[1] = instance;
                foreach (Subscription subscription in live)
                    if (subscription.Matches((string)note[0]))
                        subscription.Notify(note);
            }
        }
        
        /// <summary>
        /// Raises the event on the creating thread when it has a context, else here.
        /// </summary>
        private void Dispatch(SendOrPostCallback action) {
            if (context != null)
                context.Post(action, null);
            else
                lock (this)
                    action(null);
        }
        
        private void Fail(string details) {
            Dispatch(delegate {
                if (closing)
                    return;
                if (retriesLeft > 0) {
                    retriesLeft--;
                    // The pause before the next try is taken off the thread that raises events.
                    ThreadPool.QueueUserWorkItem(delegate { Thread.Sleep(500); Open(url); });
                    return;
                }
                RaiseClosed(false, details);
            });
        }
        
        private void RaiseClosed(bool graceful, string details) {
            ConnectionStatus prevStatus = status;
            status = ConnectionStatus.Closed;
            int retries = 0;
            if (Closed != null)
                Closed(url, isServer, graceful, prevStatus, details, out retries);
            if (retries > 0) {
                retriesLeft = retries - 1;
                Open(url);
            }
        }
        
        /// <summary>
        /// Asks for the url in a modal dialog: OK gives the text, Cancel "".
        /// </summary>
        public string PromptForUrl(string defaultUrl) {
            Form form = new Form();
            TextBox text = new TextBox();
            Button ok = new Button();
            Button cancel = new Button();
            form.Text = "Connect";
            form.ClientSize = new System.Drawing.Size(300, 64);
            text.SetBounds(8, 8, 284, 20);
            text.Text = defaultUrl;
            ok.SetBounds(136, 36, 75, 23);
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            cancel.SetBounds(217, 36, 75, 23);
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            form.Controls.AddRange(new Control[] { text, ok, cancel });
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            using (form)
                return form.ShowDialog() == DialogResult.OK ? text.Text : string.Empty;
        }
        
        /// <summary>
        /// After a close that was not graceful, says what failed; true for Retry.
        /// </summary>
        public bool Troubleshoot(string application, string url, bool graceful, bool isServer, ConnectionStatus prevStatus, string details) {
            if (graceful)
                return false;
            string message = (isServer ? "Serving " : "Connecting to ") + url + " failed: " + details;
            return MessageBox.Show(message, application, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) == DialogResult.Retry;
        }
    }
}
