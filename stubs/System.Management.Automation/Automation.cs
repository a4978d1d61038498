// Stand-in for System.Management.Automation (Windows PowerShell's remoting API) and the Exchange
// PowerShell endpoint behind it, hosts that can't be had here. It holds only the members
// InstallSendConnector calls and contacts no server: Invoke answers one object per command,
// the current date for Get-Date and otherwise the command with its parameters as text.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;

namespace System.Management.Automation
{
    public sealed class PSCredential
    {
        public static readonly PSCredential Empty = new PSCredential();
    }

    public class PSObject
    {
        private readonly object m_BaseObject;

        public PSObject(object obj)
        {
            m_BaseObject = obj;
        }

        public override string ToString()
        {
            return Convert.ToString(m_BaseObject, CultureInfo.CurrentCulture);
        }
    }
}

namespace System.Management.Automation.Runspaces
{
    public enum AuthenticationMechanism
    {
        Default,
        Kerberos
    }

    public class WSManConnectionInfo
    {
        /// <summary>
        /// The URI, shell URI and credential are dropped here, unlike PowerShell's
        /// WSManConnectionInfo, which keeps them for the remote connection.
        /// </summary>
        public WSManConnectionInfo(Uri uri, string shellUri, PSCredential credential)
        {
        }

        public AuthenticationMechanism AuthenticationMechanism { get; set; }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(WSManConnectionInfo connectionInfo)
        {
            return new Runspace();
        }
    }

    public class Runspace : IDisposable
    {
        private bool m_Opened;

        internal Runspace()
        {
        }

        /// <summary>
        /// Only marks the runspace open; PowerShell's Open connects to the endpoint and can fail
        /// there.
        /// </summary>
        public void Open()
        {
            m_Opened = true;
        }

        public Pipeline CreatePipeline()
        {
            if (!m_Opened)
            {
                throw new InvalidOperationException("The runspace is not opened.");
            }
            return new Pipeline();
        }

        public void Dispose()
        {
            m_Opened = false;
        }
    }

    public class Pipeline
    {
        private readonly CommandCollection m_Commands = new CommandCollection();

        internal Pipeline()
        {
        }

        public CommandCollection Commands
        {
            get { return m_Commands; }
        }

        /// <summary>
        /// Gives one result per command, each built locally, whereas PowerShell runs the commands
        /// on the server as one pipeline and feeds each command's output into the next.
        /// </summary>
        public Collection<PSObject> Invoke()
        {
            Collection<PSObject> results = new Collection<PSObject>();
            foreach (Command command in m_Commands)
            {
                if (string.Equals(command.CommandText.Trim(), "Get-Date", StringComparison.OrdinalIgnoreCase))
                {
                    results.Add(new PSObject(DateTime.Now));
                }
                else
                {
                    results.Add(new PSObject(command.ToString()));
                }
            }
            return results;
        }
    }

    public class CommandCollection : Collection<Command>
    {
        public void AddScript(string scriptContents)
        {
            Add(new Command(scriptContents));
        }
    }

    public class Command
    {
        private readonly CommandParameterCollection m_Parameters = new CommandParameterCollection();

        public Command(string command)
        {
            CommandText = command;
        }

        public string CommandText { get; private set; }

        public CommandParameterCollection Parameters
        {
            get { return m_Parameters; }
        }

        /// <summary>
        /// The command as a shell line, e.g. New-Sendconnector -name 'MultiSendcon' -port 2500.
        /// </summary>
        public override string ToString()
        {
            StringBuilder line = new StringBuilder(CommandText);
            foreach (KeyValuePair<string, object> parameter in m_Parameters)
            {
                line.Append(" -").Append(parameter.Key).Append(' ');
                object value = parameter.Value;
                if (value is bool)
                {
                    line.Append((bool)value ? "$true" : "$false");
                }
                else if (value is string)
                {
                    line.Append('\'').Append(((string)value).Replace("'", "''")).Append('\'');
                }
                else
                {
                    line.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }
            return line.ToString();
        }
    }

    public class CommandParameterCollection : Collection<KeyValuePair<string, object>>
    {
        public void Add(string name, object value)
        {
            Add(new KeyValuePair<string, object>(name, value));
        }
    }
}
