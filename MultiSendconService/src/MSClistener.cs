/*
 * Runs a small SMTP receiver that takes mail from clients and queues it as files for later
 * delivery. StartListening starts a background thread in ExecuteListening, which binds a TCP
 * listener from the loaded settings and issues one BeginAccept at a time, waiting until
 * AcceptCallback signals new_connection_accepted or shutdown is requested. AcceptCallback checks
 * the license and the allowed IP ranges, greets the client and starts the receive loop in
 * ReadCallback, which splits input into CRLF-terminated lines for do_smtp_command. That method
 * runs a per-connection state machine held in a StateObject. After DATA it writes the message to a
 * .tmp intake file, then splits it into one .eml queue file per account group or recipient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

using System.Threading;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using Microsoft.Win32;
using System.Net;
using System.Net.Sockets;
using ch = Chilkat;
using System.IO;
using System.Reflection;

namespace MultiSendconService
{
	public class ccSMTP_Server
	{
		/// <summary>
		/// Thread that runs ExecuteListening; StopListening waits on it for at most 10 seconds.
		/// </summary>
		protected static Thread thread_ccSMTP;

		public ccSMTP_Server()
		{
		}

		/// <summary>
		/// The field keeps only the thread from the most recent call, so StopListening joins that
		/// one.
		/// </summary>
		public static void StartListening()
		{
			thread_ccSMTP = new Thread( ExecuteListening );
			thread_ccSMTP.Start();
		}

		public static void StopListening()
		{
			// Setting shutdownEvent first makes the accept wait loop close the listener and
			// return. Each socket is then nulled before it is closed, so any callback that
			// completes afterwards sees null at its guard and returns early.
			shutdownEvent.Set();
			// Uses the same lock as ExecuteListening when it prunes and adds entries.
			lock ( connections )
			foreach( StateObject so in connections )
			{
				Socket sock = so.workSocket;
				so.workSocket = null;
				if ( sock != null ) sock.Close();
			}
			thread_ccSMTP.Join(10000);
		}

		/// <summary>
		/// Reset before every BeginAccept and set by AcceptCallback once an accepted socket has
		/// been handled, whatever the outcome, so the listening loop can post the next accept.
		/// </summary>
		public static ManualResetEvent new_connection_accepted = new ManualResetEvent(
			false);
		/// <summary>
		/// Loaded lazily in ExecuteListening; a null value or Reread_Settings set to true makes it
		/// reload both settings and license.
		/// </summary>
		static cMultiSendconSettings Config = null;
		static Seldenix.LicensingWithoutUI License = null;
		static ManualResetEvent shutdownEvent = new ManualResetEvent(false);
		/// <summary>
		/// Setting this makes the inner accept loop stop after its current wait, so the outer loop
		/// reloads settings and binds a new listener.
		/// </summary>
		public static bool Reread_Settings = false;

		/// <summary>
		/// Serializes the search for a free queue file name across connection threads.
		/// </summary>
		private static readonly object unique_lock_ob = new object();

		/// <summary>
		/// One entry per accept attempt; entries whose workSocket is null are finished and get
		/// pruned before each new accept.
		/// </summary>
		public static List<StateObject> connections = new List<StateObject>();

		/// <summary>
		/// The outer loop (re)loads settings and binds a listener, and the inner loop accepts one
		/// client at a time. Any exception closes the listener and retries after 3 seconds.
		/// </summary>
		public static void ExecuteListening()
		{
			// Connection number shown in the greeting and logs; it restarts at 1 when the calendar
			// day changes.
			int counter = 1;

			DateTime last_day = DateTime.Now;
			bool restart_listener = false;

			while (true)
			{
				StateObject myconnection = null;
				if ( Config == null || Reread_Settings)
				{
					Config = new cMultiSendconSettings();
					Config.LoadSettings(true);

					License = new MSC_Licensing("MLTSNDCN", Config);
					License.At_Program_Start();
					License.Maybe_warn_about_license_expired();

					Reread_Settings = false;
					MSCService.log(string.Format ( MultiSendconService.Resources.str.strWaitingForConnections, Config.LocalIPAddress, Config.LocalIPport.ToString() ));
				}

				// An empty configured address is replaced by the host's last IPv4 address. If none
				// exists, "?" fails in IPAddress.Parse and the catch retries after 3 seconds.
				if ( Config.LocalIPAddress == "" )
					Config.LocalIPAddress = get_own_IP();

				Socket listener = null;
				try
				{
					IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Parse(Config.LocalIPAddress), Config.LocalIPport );

					// Create a TCP/IP socket.
					listener = new Socket(AddressFamily.InterNetwork,
						SocketType.Stream, ProtocolType.Tcp );

					// Bind the socket to the local endpoint and 
					// listen for incoming connections.
					listener.Bind( localEndPoint );
					// Up to 100 pending connections may queue in the OS before being accepted.
					listener.Listen(100);

					restart_listener = false;


					while ( !Reread_Settings  && !restart_listener)
					{
						// Set the event to nonsignaled state.
						new_connection_accepted.Reset();
						// Until AcceptCallback swaps in the accepted socket, workSocket holds the
						// listener itself. Listing it in connections lets StopListening close the
						// listener too.
						myconnection = new StateObject();
						myconnection.workSocket = listener;
						myconnection.listener_no = counter;
						myconnection.smtp_state = smtp_states.waiting_for_connection;
						myconnection.inactive_since = DateTime.Now;
						lock ( connections )
						{
							// Drops connections already closed (workSocket null) so the list does
							// not keep growing.
							connections.RemoveAll ( so => so.workSocket == null );
							connections.Add ( myconnection );
						}


						// Start an asynchronous socket to listen for connections.
						listener.BeginAccept(new AsyncCallback(AcceptCallback), myconnection );

						counter++;
						// Compares calendar dates, e.g. a wait from 23:59 to 00:01 resets the
						// counter to 1.
						if ( DateTime.Now.Date != last_day.Date )
						{
							counter = 1;
							last_day = DateTime.Now;
						}

						// Wait until a connection is made before continuing.
						TimeSpan ts = new TimeSpan(0,0,0,60,0); // een minuut;
						// WaitOne(0) only tests the event. The loop keeps waiting in 60-second
						// steps until an accept has been handled.
						while ( !new_connection_accepted.WaitOne(0) )
						{
							// Returns 0 for an accept, 1 for shutdown, or WaitTimeout after 60
							// seconds without either.
							int i = WaitHandle.WaitAny ( new WaitHandle[2] { new_connection_accepted, shutdownEvent}, ts );
							if ( shutdownEvent.WaitOne(0) )
							{
								listener.Close();
								return;
							}
							// After an idle minute, the listener is rebuilt if no connection is
							// open. The pending entry holds the bound but unconnected listener, so
							// it is not counted.
							if ( i == WaitHandle.WaitTimeout )
							{
								int open_connections = 0;
								foreach ( StateObject so in connections )
								{
									if ( so.workSocket != null && so.workSocket.IsBound && so.workSocket.Connected )
										open_connections++;
								}
								if ( open_connections == 0)
								{
									restart_listener = true;
									break;
								};
							}
						}
					}

          // Close the listener socket using the Close method.
          myconnection.workSocket = null;
					// Nulling the pending entry's workSocket just before this lets the
					// AcceptCallback fired by the close return at its null check instead of
					// calling EndAccept.
					listener.Close();
				}

				catch (Exception)
				{
					// Covers bind or listen failures such as an unparsable address; after the
					// pause the outer loop tries again with the same settings.
					if ( listener != null ) listener.Close();
					Thread.Sleep( 3000 ); // after an error
				}
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread once per BeginAccept; state is the StateObject that
		/// ExecuteListening posted.
		/// </summary>
		public static void AcceptCallback(IAsyncResult ar)
		{
			try
			{
				// Get the socket that handles the client request.
				StateObject state = (StateObject)ar.AsyncState;
				// Null means StopListening or a listener restart already released this entry.
				if ( state.workSocket == null )
					return; // this is done, let it be huh?

				// From here workSocket is the client socket instead of the listener, and the
				// envelope fields start empty for the new session.
				Socket handler = state.workSocket.EndAccept(ar);
				state.workSocket = handler;
				state.smtp_state = smtp_states.just_connected;
				state.msgFilename = null;
				state.msgWriter = null;
				state.envelope_recipients = new List<string>();
				state.envelope_sender = "";

				// if not lic valid anymore - abort!
				if ( !License.Is_valid() )
				{
					// With an invalid license the client gets a 550, the socket closes, and the
					// event is set here because this branch returns before the shared Set below.
					Send(state, "550 MultiSendcon trial expired - no longer accepting connections!\r\n");
					MSCService.log ( MultiSendconService.Resources.str.strIncomingSMTPdenied );
					state.workSocket = null;
					handler.Close();
					new_connection_accepted.Set();
					return;
				}

				IPEndPoint remoteEP = state.workSocket.RemoteEndPoint as IPEndPoint;
				// When LimitAccessIPs is off every client is served; otherwise the remote address
				// must fall in one of the configured ranges.
				if ( Config.LimitAccessIPs == false 
					|| ( remoteEP != null && Seldenix.cIPrange.ranges_include ( Config.LimitAccessIPranges, remoteEP.Address) ) )
				{

					Send(state, "220 MultiSendcon SMTP relay service " + state.listener_no.ToString() + " ready\r\n");

					MSCService.log ( string.Format ( MultiSendconService.Resources.str.strSMTPaccepted, state.listener_no.ToString(), remoteEP.Address.ToString() ) ) ;
			    
					// call recv on the new socket to handle the email client.
					MSCService.debuglog ( "Socket: " + handler.Connected.ToString() + ", "  + handler.IsBound.ToString() );
					// Begins the read loop; ReadCallback re-posts BeginReceive after each chunk
					// while the socket stays connected.
					handler.BeginReceive( state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReadCallback), state );
				}
				else if ( remoteEP == null )
				{
					// Without a remote endpoint the socket is closed with no SMTP reply.
					MSCService.log( string.Format ( MultiSendconService.Resources.str.strIncommingSMTPnull, state.listener_no.ToString() ) ) ;
					state.workSocket = null;
					handler.Close();
				}
				else
				{
					Send(state, "550 Service disallowed for your IP address!\r\n");
					MSCService.log ( string.Format ( MultiSendconService.Resources.str.strIncommingIPdenied, state.listener_no.ToString(), remoteEP.ToString() ) ) ;
					state.workSocket = null;
					handler.Close();
				}

				// Reached by the allowed, null-endpoint and denied branches, so the listening loop
				// can post the next accept.
				new_connection_accepted.Set();
			}
			catch( Exception ex )
			{
				MSCService.debuglog ( "Exception in AcceptCallback: " + ex.ToString() );
			}
		}

		/// <summary>
		/// Each completed receive ends here. A zero-byte read means the client closed the
		/// connection.
		/// </summary>
		public static void ReadCallback(IAsyncResult ar)
		{
			try
			{
				String content = String.Empty;

				// Retrieve the state object and the handler socket from the asynchronous state object.
				StateObject state = (StateObject)ar.AsyncState;
				if ( state.workSocket == null)
					return; // this is done, let it be.
				Socket handler = state.workSocket;

				// Read data from the client socket.
				int bytesRead = handler.EndReceive(ar);
				state.inactive_since = DateTime.Now;

				if (bytesRead > 0)
				{
					// There  might be more data, so store the data received so far.
					char[] chars = new char[Encoding.UTF8.GetMaxCharCount(bytesRead)];
					state.sb.Append(chars, 0, state.decoder.GetChars(state.buffer, 0, bytesRead, chars, 0));
					content = state.sb.ToString();
					// Each complete line, CRLF included, goes to do_smtp_command and the remainder
					// stays in sb. Example: "HELO a\r\nMAIL FR" handles "HELO a\r\n" and keeps
					// "MAIL FR" for the next read.
					while ( content.IndexOf("\r\n") > -1 )
					{
						string this_command = content.Substring ( 0, content.IndexOf ( "\r\n" ) + 2 );
						content = content.Substring ( content.IndexOf ( "\r\n" ) + 2 );
						state.sb.Clear();
						state.sb.Append ( content );

						// A command may null workSocket (QUIT); any later lines in this buffer
						// then return early inside do_smtp_command.
						do_smtp_command ( state, this_command );
					}

					// Read more data while the client is still connected.
					if ( handler.Connected )
						handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReadCallback), state);
				}
				else
				{
					// Client closed: the socket closes, and so does an unfinished message writer,
					// whose .tmp file stays in the queue folder.
					MSCService.log ( string.Format ( MultiSendconService.Resources.str.strSMTPclosed, state.listener_no.ToString()  ) );
					state.workSocket = null;
					handler.Close();
					if ( state.msgWriter != null ) state.msgWriter.Close();
				}
			}
			catch( Exception ex )
			{
				// Any error ends the session and releases the socket and writer.
				MSCService.debuglog ( "Exception in ReadCallback: " + ex.ToString() );
				StateObject state = (StateObject)ar.AsyncState;
				Socket sock = state.workSocket;
				state.workSocket = null;
				if ( sock != null ) sock.Close();
				if ( state.msgWriter != null ) state.msgWriter.Close();
			}
			
		}

    /// <summary>
    /// Picks the next free name like "20141219-8.tmp" in folder. It takes the highest number among
    /// today's files, whatever their extension, then keeps incrementing while the name exists.
    /// Example: with 20141219-3.eml and 20141219-7.tmp present it tries 8. Names whose number part
    /// does not parse are ignored.
    /// </summary>
    public static void get_unique_message_filename ( string folder, out StreamWriter aStreamWriter, out string the_filename )
    {
      // create a message filename like "20141219-3.tmp" in the given folder
      string datestring = DateTime.Now.ToString ( "yyyyMMdd" );
      DirectoryInfo di = new DirectoryInfo ( folder );
      FileInfo[] fi = di.GetFiles ( datestring + "-*.*" );
      int mostrecentnr = 0;
      foreach ( FileInfo f in fi )
      {
        string filenr = f.Name.Substring ( f.Name.IndexOf ( "-" ) + 1 );
        filenr = filenr.Substring ( 0, filenr.IndexOf ( "." ) );

        int nr = 0;
        if ( int.TryParse ( filenr, out nr ) )
          if ( nr > mostrecentnr )
            mostrecentnr = nr;
      }

      StreamWriter sw = null;
      string trgFilename = "";

      // Creating the StreamWriter inside the lock creates the file, so a concurrent caller's
      // File.Exists already sees the taken name.
      lock (unique_lock_ob )
      {
        do
        {
          mostrecentnr++;
          trgFilename = folder + @"\" + datestring + "-" + mostrecentnr.ToString() + ".tmp";
        }
        while ( File.Exists ( trgFilename ) == true );

        sw = new StreamWriter ( trgFilename );
      }

      aStreamWriter = sw;
      the_filename = trgFilename;
    }

    /// <summary>
    /// Called once per CRLF-terminated line. In data_coming state the line is message content;
    /// otherwise it is parsed as an SMTP verb plus parameter.
    /// </summary>
    private static void do_smtp_command(StateObject state, string command)
		{
      if (state.workSocket == null) return;
      Socket handler = state.workSocket;
      state.inactive_since = DateTime.Now;

      // Body lines are left out of the debug log.
      if ( state.smtp_state != smtp_states.data_coming && Config.Allow_Internals_log)
        MSCService.debuglog(state.listener_no.ToString() + "<"  + command);

			if ( state.smtp_state == smtp_states.data_coming)
			{
				if ( command == ".\r\n") // this is the end
				{
					// The name in the reply comes from the intake file, e.g. queue\20141219-8.tmp
					// is reported as 20141219-8.eml.
					Send(state, "250 OK, message accepted for delivery as " + Path.GetFileName(state.msgFilename.Replace(".tmp", ".eml")) + "\r\n");

					// Closed first so the complete intake file can be copied and read back.
					state.msgWriter.Close();

					#region Archive
					// The archive gets an unsplit copy under a random .eml name in a folder next
					// to the executable.
					if ( Config.Enable_Archiving )
					{
						string CWD = System.IO.Path.GetDirectoryName ( System.Reflection.Assembly.GetExecutingAssembly().Location );

						string archive_folder = CWD + "\\archive";
						System.IO.Directory.CreateDirectory ( archive_folder );

						string mijnlocal_filename = System.IO.Path.GetRandomFileName() + ".eml";
						MSCService.log ( string.Format ( MultiSendconService.Resources.str.strArchivingAs, mijnlocal_filename) );

						File.Copy ( state.msgFilename, archive_folder + "\\" + mijnlocal_filename);
					}
					#endregion Archive

					// normalize senderaddress
					List<account_and_recipients> list_of_recips_to_files = new List<account_and_recipients>();
					string sender = state.envelope_sender;
					if ( sender.IndexOf("<")>=0) sender = sender.Substring(sender.IndexOf("<")+1);
					if ( sender.IndexOf(">")>=0) sender = sender.Substring(0, sender.IndexOf(">") );
					sender = sender.Trim();

					List<MultiSendcon.SMTP_Relay_Account> accs = new List<MultiSendcon.SMTP_Relay_Account>();
					// Copying under the settings lock lets the matching loop run without holding
					// it.
					lock ( cMultiSendconSettings.CFG_lock )
					{
						accs.AddRange ( Config.SMTP_Relay_Accounts );
					}
					// Both sender and recipient must match an account. Matched recipients are
					// removed from the envelope afterwards, so a recipient goes only to the first
					// account in list order that matches it.
					foreach ( MultiSendcon.SMTP_Relay_Account myacc in accs )
					{
						List<string> bin_dit_rcpt = new List<string>();

						foreach ( string rcpt in state.envelope_recipients )
						{
							string rcpttje = rcpt;
							if ( rcpttje.IndexOf("<")>=0) rcpttje = rcpttje.Substring(rcpttje.IndexOf("<")+1);
							if ( rcpttje.IndexOf(">")>=0) rcpttje = rcpttje.Substring(0, rcpttje.IndexOf(">") );
							rcpttje = rcpttje.Trim();

							if ( myacc.Sender_match_matches(sender) &&
									myacc.Recipient_match_matches(rcpttje) )
										
							{
								bin_dit_rcpt.Add ( rcpt );
							}
						}
						if ( bin_dit_rcpt.Count > 0 )
						{
							MSCService.debuglog ( "matched " + bin_dit_rcpt.Count.ToString() + " recipients to account " +  myacc.Descriptive_Name );

							// filter the recipient to this account.
							foreach ( string mijnrcpt in bin_dit_rcpt )
								state.envelope_recipients.Remove ( mijnrcpt );

							// A relay account gets one file for all its matched recipients; any
							// other account gets one file per recipient.
							if (myacc.type_relay)
							{
								account_and_recipients aar = new account_and_recipients();
								aar.account = myacc;
								aar.recipients = bin_dit_rcpt;

								list_of_recips_to_files.Add(aar);
							}
							else
							{
								foreach ( string rcpt in bin_dit_rcpt )
								{
									account_and_recipients aar = new account_and_recipients();
									aar.account = myacc;
									List<string> reclist = new List<string>();
									reclist.Add ( rcpt);
									aar.recipients = reclist;

									list_of_recips_to_files.Add(aar);
								}
							}
						}
					}
					// Recipients that no account matched each get their own file with a null
					// account.
					if ( state.envelope_recipients.Count > 0 )
					{
						foreach ( string rcpt in state.envelope_recipients )
						{
							account_and_recipients aar = new account_and_recipients();
							aar.account = null;
							List<string> reclist = new List<string>();
							reclist.Add ( rcpt);
							aar.recipients = reclist;
							list_of_recips_to_files.Add(aar);
						}
					}
					
					MSCService.debuglog("creating individual files for " + list_of_recips_to_files.Count.ToString() + " groups");
					foreach ( account_and_recipients aar in list_of_recips_to_files )
					{
            StreamWriter writer = null;
            string tmp_filename = "";
            string CWD = System.IO.Path.GetDirectoryName ( System.Reflection.Assembly.GetExecutingAssembly().Location );
            string folder =  CWD + "\\queue";
            System.IO.Directory.CreateDirectory ( folder );

            get_unique_message_filename ( folder, out writer, out tmp_filename );

						// read the message and write only the needed recipient.
						using ( StreamReader reader = new StreamReader(state.msgFilename))
						{
							// The leading X-MultiSendcon header block is filtered so each file
							// lists only its own recipients. The non-short-circuit & always reads
							// the next line. When the first non-marker line (already written)
							// clears still_header, the loop reads one more line and exits, and
							// that line is written below, so nothing is lost.
							bool still_header = true;
							string line; 
							while ( ((line = reader.ReadLine()) != null)  & still_header)
							{
								bool this_line_ok = false;

								// Recipients are stored bracketed, so "<a@x>" is found inside
								// "X-MultiSendcon-Recipient: <a@x>".
								foreach (string r in aar.recipients)
								{
									if ( line.IndexOf(r) >= 0)
									{
										this_line_ok = true;
									}
								}

                
								// Every line passes except recipient header lines that name none
								// of this group's recipients.
								if ( line.IndexOf("X-MultiSendcon-Recipient:") < 0  | this_line_ok )
								{
									writer.WriteLine(line);
								}
								still_header = (line.IndexOf("X-MultiSendcon") >= 0);
							}
							writer.WriteLine(line);

							// body opvoeren..
							while ( (line = reader.ReadLine()) != null ) 
							{
								writer.WriteLine(line);
							}


						}
						writer.Close();

						// Log summary, e.g. three recipients give "<a@x>, ... (3)".
						string recip_cons = "";

						if ( aar.recipients.Count == 1 )
						{
							recip_cons = aar.recipients[0];
						}
						else 
						{
							recip_cons = aar.recipients[0] + ", ... (" + aar.recipients.Count.ToString() + ")";
						}

            MSCService.log ( string.Format ( MultiSendconService.Resources.str.strEmailFromToSavedAs, state.envelope_sender, recip_cons, System.IO.Path.GetFileName(tmp_filename.Replace ( ".tmp", ".eml" ) ) ));

						// Renamed only after the file is complete, so a reader of .eml files never
						// sees a partial one.
						File.Move ( tmp_filename, tmp_filename.Replace ( ".tmp", ".eml" ) );
					}

					// The intake file is removed. The session returns to logged_in with
					// helo_domain kept, so the client can send another MAIL without HELO.
					File.Delete ( state.msgFilename );
					state.smtp_state = smtp_states.logged_in;
					state.envelope_sender = "";
					state.envelope_recipients = new List<string>();
				}
				else
				{
					// Undoes SMTP dot-stuffing, e.g. "..x\r\n" is stored as ".x\r\n". The lone
					// ".\r\n" terminator is handled above.
					if ( command.Length > 1 && command[0] == '.' )
					{
						command = command.Substring(1);
					}
					// The line is written with its own CRLF, so the file keeps the client's line
					// breaks.
					state.msgWriter.Write(command);

				}
			}

			else  
			{
				# region not data_coming
				string cmdparam = "";
				// Drops the trailing CRLF and splits at the first space: "mail FROM:<a@b>" gives
				// verb "MAIL" and parameter "FROM:<a@b>"; only the verb is uppercased.
				command = command.Substring ( 0, command.Length - 2);
				if ( command.IndexOf(" ") >= 0)
				{
					cmdparam = command.Substring ( command.IndexOf(" ") + 1 );
					command = command.Substring(0, command.IndexOf(" ") );
				}
				command = command.ToUpper();

				// Check for command
				switch (command)
				{
					case "QUIT":
						Send(state,  "221 ok, bye now.\r\n");
						handler.Shutdown(SocketShutdown.Both);
						handler.Close();
            MSCService.log ( string.Format ( MultiSendconService.Resources.str.strSessionClosed, state.listener_no.ToString() ) );
						// Nulling workSocket makes further lines and the pending receive stop at
						// their null checks.
						state.workSocket = null;
						
						break;

					case "EHLO":
					case "HELO":
						// Accepted only as the first command of a session.
						if ( state.smtp_state != smtp_states.just_connected )
						{
							Send( state, "503 bad sequence of commands. You are already logged in.\r\n" );
						}
						else
						{
							state.helo_domain = cmdparam.Trim();
							Send(state, "250 relay.example Hi, i will distribute your email to smtp servers as configured.\r\n");
							state.smtp_state = smtp_states.logged_in;
							state.envelope_sender = "";
							state.envelope_recipients = new List<string>();
						}
						break;

					case "MAIL":
						if ( state.smtp_state != smtp_states.logged_in )
						{
							Send( state, "503 bad sequence of commands.\r\n" );
						}
						else
						{
							cmdparam = cmdparam.Trim();
							// "FROM:" must start the trimmed parameter. "FROM: <a@b>" gives
							// "<a@b>" after Substring(5) and Trim.
							if ( cmdparam.ToUpper().IndexOf("FROM:") != 0 )
								Send (state, "500 unknown command. Did you mean MAIL FROM: maybe?\r\n" );
							else
							{
								string addy = cmdparam.Substring(5);
								addy = addy.Trim();

								string addy_normalized = addy;
								// Without brackets the address is extracted by a helper and addy
								// is rebuilt as "<addr>". With brackets the text between the first
								// "<" and the next ">" is used, so "<>" yields an empty sender.
								if ( addy_normalized.IndexOf("<")<0 )
								{
									addy_normalized = Seldenix.Email_Utilities.ExtractAddressfromEmailString(addy_normalized);
									addy = "<" + addy_normalized + ">";
								}
								else
								{
									addy_normalized = addy_normalized.Substring(addy_normalized.IndexOf("<") + 1);
									if ( addy_normalized.IndexOf(">") < 0 )
									{
										Send( state, "500 Sender address missing in MAIL FROM command.\r\n" );
										break;
									}
									addy_normalized = addy_normalized.Substring(0,addy_normalized.IndexOf(">"));
								}

								Send ( state, "250 OK, sender " + addy_normalized + " accepted.\r\n" );

                // The 250 reply has already named the empty sender; afterwards "<>" in the stored
                // sender is swapped for the configured replacement if that address is valid.
                if ( addy_normalized.Trim() == "" && Seldenix.Email_Utilities.IsValidEmail ( Config.EmptySender_Sender ))
                {
                  addy = addy.Replace ( "<>", "<" + Config.EmptySender_Sender + ">" );
                  if ( Config.Allow_Internals_log )
                    MSCService.debuglog ( "Inserting replacement sender <" + Config.EmptySender_Sender + "> instead of empty sender <>");
                }

								state.envelope_sender = addy;
								state.smtp_state = smtp_states.from_set;
							}
						}
						break;

					case "RCPT":
						// Allowed after MAIL or after another RCPT, so several recipients can
						// accumulate.
						if ( state.smtp_state != smtp_states.from_set && state.smtp_state != smtp_states.rcpt_set	)
						{
							Send( state, "503 bad sequence of commands.\r\n" );
						}
						else
						{
							cmdparam = cmdparam.Trim();
							if ( cmdparam.ToUpper().IndexOf("TO:") != 0 )
								Send (state, "500 unknown command. Did you mean RCPT TO: maybe?\r\n" );
							else
							{
								string addy = cmdparam.Substring(3);
								addy = addy.Trim();

								string addy_normalized = addy;
								if ( addy_normalized.IndexOf("<")<0 )
								{
									addy_normalized = Seldenix.Email_Utilities.ExtractAddressfromEmailString(addy_normalized);
									addy = "<" + addy_normalized + ">";
								}
								else
								{
									addy_normalized = addy_normalized.Substring(addy_normalized.IndexOf("<") + 1);
                  if ( addy_normalized.IndexOf(">") < 0 )
                  {
                    Send( state, "500 recipient address missing in RCPT TO command.\r\n" );
                    break;
                  }
                  addy_normalized = addy_normalized.Substring(0,addy_normalized.IndexOf(">"));
                }

								// Rejects empty recipients such as "RCPT TO:<>".
								if ( Seldenix.Email_Utilities.ExtractAddressfromEmailString(addy_normalized).Trim() == "" )
								{
									Send( state, "500 recipient address missing in RCPT TO command.\r\n" );
									break;
								}

								Send ( state, "250 OK taking note of recipient " + addy_normalized + "\r\n" );
								// Stored in bracketed form, which the header lines and the later
								// split step both rely on; duplicates stay in the list.
								state.envelope_recipients.Add ( addy  );
								state.smtp_state = smtp_states.rcpt_set;
							}
						}
						break;

					case "DATA":
						// DATA needs at least one accepted RCPT.
						if ( state.smtp_state != smtp_states.rcpt_set )
						{
							Send( state, "503 bad sequence of commands.\r\n" );
						}
						else
						{
              StreamWriter writer = null;
              string tmp_filename = "";
              string CWD = System.IO.Path.GetDirectoryName ( System.Reflection.Assembly.GetExecutingAssembly().Location );
              string folder =  CWD + "\\queue";
              System.IO.Directory.CreateDirectory ( folder );

              // The intake file uses the .tmp extension while the body arrives.
              get_unique_message_filename ( folder, out writer, out tmp_filename );

              state.msgWriter = writer;
              state.msgFilename = tmp_filename;

              // These marker headers must come first in the file: the split step copies the body
              // after the first line without the marker.
              state.msgWriter.Write ( "X-MultiSendcon-HeloDomain: " + state.helo_domain + "\r\n" );
							state.msgWriter.Write ( "X-MultiSendcon-Sender: " + state.envelope_sender + "\r\n" );
              // only add unique recipients
              HashSet<string> added_recipients = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
              foreach (string rcpt in state.envelope_recipients)
              {
                if (!added_recipients.Contains(rcpt))
                {
                  added_recipients.Add(rcpt);
                  state.msgWriter.Write("X-MultiSendcon-Recipient: " + rcpt + "\r\n");
                }
              }
							Send( state, "354 Send message content; end with <CRLF>.<CRLF>\r\n" );

							// From now on every line goes to the data branch until the lone dot.
							state.smtp_state = smtp_states.data_coming;
						}
						break;

					// Accepted in any non-data state, including straight after connecting, and
					// always leaves the session in logged_in.
					case "RSET":
						Send( state, "250 OK forgetting all about the sender and receiver\r\n");
						state.envelope_recipients = new List<string>();
						state.envelope_sender = "";
						state.smtp_state = smtp_states.logged_in;
            break;


					// not implemented
					case "VRFY":
					case "EXPN":
					case "HELP":
						Send ( state, "500 command not implemented in MultiSendcon\r\n" );
						break;

					case "NOOP":
						Send( state, "250 ok, not doing anything.\r\n" );
						break;

					// Echoes the verb in uppercase form.
					default:
            Send(state, "500 unknown command: " + command + "\r\n");
						break;
				}
				#endregion  not data_coming
			}
		}


		/// <summary>
		/// Sends one reply and blocks the calling thread until SendCallback signals, so replies on
		/// a connection go out one at a time and in order. The debug log is written even if the
		/// socket is already gone.
		/// </summary>
		private static void Send(StateObject state, String data)
		{
      if (Config.Allow_Internals_log)
        MSCService.debuglog(state.listener_no.ToString() + ">" + data);

      if (state.workSocket == null) return;

      Socket handler = state.workSocket;
      state.inactive_since = DateTime.Now;

			// Convert the string data to byte data using UTF8 encoding.
			byte[] byteData = Encoding.UTF8.GetBytes(data);
		
			// Begin sending the data to the remote device.
      state.allDone.Reset();
      handler.BeginSend ( byteData, 0, byteData.Length, 0, new AsyncCallback(SendCallback), state );
			
      // No timeout; the finally block in SendCallback always signals.
      state.allDone.WaitOne();
		}

		/// <summary>
		/// Completes a BeginSend from Send and releases the sender waiting on allDone.
		/// </summary>
		private static void SendCallback(IAsyncResult ar)
		{
			try
			{
				// Retrieve the socket from the state object.
				StateObject state = (StateObject) ar.AsyncState;
				if ( state.workSocket == null)
					return; // return if this socket was destroyed.
				// Complete sending the data to the remote device.
        state.workSocket.EndSend ( ar );
        state.inactive_since = DateTime.Now;
			}
			catch( Exception e )
			{
  		    // Send errors are only written to the console; the session continues.
  		    Console.WriteLine(e.ToString());
			}
			finally
			{
        // Signal that the send is over, also when it failed or the socket was closed.
        ((StateObject) ar.AsyncState).allDone.Set();
			}
		}

    /// <summary>
    /// Returns the last IPv4 address in the host's DNS entry, or "?" if there is none.
    /// </summary>
    public static string get_own_IP()
    {
      string ret = "?";
      string hostName = System.Net.Dns.GetHostName();

      IPAddress[] addressList = System.Net.Dns.GetHostEntry(hostName).AddressList;

      foreach(IPAddress myaddr in addressList)
      {
        if(myaddr.AddressFamily == AddressFamily.InterNetwork)
          ret = myaddr.ToString();
      }

      return ret;
    }
	}

	// State object for reading client data asynchronously
	public class StateObject
	{
		// Client  socket.
		public Socket workSocket = null;
		// Size of receive buffer.
		public const int BufferSize = 1024;
		// Receive buffer.
		public byte[] buffer = new byte[BufferSize];
		// Received data string.
		public StringBuilder sb = new StringBuilder();
		// Keeps the bytes of a character that a read cut in two until the next read.
		public Decoder decoder = Encoding.UTF8.GetDecoder();
		/// <summary>
		/// Signaled by SendCallback so that Send can wait for each write to finish.
		/// </summary>
		public ManualResetEvent allDone = new ManualResetEvent (false);
		public DateTime inactive_since = DateTime.Now;
		/// <summary>
		/// ExecuteListening sets the day counter here before the accept is posted.
		/// </summary>
		public int listener_no = 9999999;
		/// <summary>
		/// Progresses waiting_for_connection, just_connected, logged_in, from_set, rcpt_set,
		/// data_coming, then back to logged_in after each message or RSET.
		/// </summary>
		public smtp_states smtp_state = smtp_states.waiting_for_connection;
		/// <summary>
		/// Open only between DATA and the terminating dot; msgFilename names the same intake file.
		/// </summary>
		public StreamWriter msgWriter = null;
		public string msgFilename = "";
		public List<string> envelope_recipients = new List<string>();
		public string envelope_sender = "";
    public string helo_domain = "";

		/// <summary>
		/// Reassigns the same values as the field initializers; decoder keeps its initializer.
		/// </summary>
		public StateObject()
		{
			this.workSocket = null;
			this.buffer = new Byte[BufferSize];
			this.sb = new StringBuilder();
			this.allDone = new ManualResetEvent (false );
			this.	listener_no = 9999999;
			this.	smtp_state = smtp_states.waiting_for_connection;
			this.	msgWriter = null;
			this.	msgFilename = "";
			this.	envelope_recipients = new List<string>();
			this.	envelope_sender = "";
      this.helo_domain = "";
		}
	}

	/// <summary>
	/// Target of one queue file: the matched account, or null when no account matched, and the
	/// recipients that file is for.
	/// </summary>
	public class account_and_recipients
	{
		public MultiSendcon.SMTP_Relay_Account account;
		public List<string> recipients;
	}
}
