// Stand-in for csipsdk's SipManager (the SIP stack can't be had here): only the members SolteNix
// calls. An outgoing call's CALLING is raised inside makeCall, on the caller's thread, as the stack
// raises it when it sends the INVITE. What would come from the network (the registration's answer,
// DISCONNECTED) is raised in order from one worker thread, as the stack raises it from its own.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using pjsip;

namespace csipsdk
{
    public class AccountStateEventArgs : EventArgs
    {
        public pjsip_status_code State { get; set; }
    }

    public class CallStateEventArgs : EventArgs
    {
        public pjsip_inv_state State { get; set; }
        public Call Call { get; set; }
    }

    public class SipManager : IDisposable
    {
        readonly BlockingCollection<Action> Events = new BlockingCollection<Action>();

        public SipManager(Thread mainThread, EpConfig config)
        {
            Endpoint = new Endpoint(this);
            new Thread(() =>
            {
                foreach (Action raise in Events.GetConsumingEnumerable())
                {
                    raise();
                }
            }) { IsBackground = true }.Start();
        }

        public static EpConfig initEndpoint()
        {
            return new EpConfig();
        }

        public event EventHandler<AccountStateEventArgs> AccountStateChange;
        public event EventHandler<CallStateEventArgs> CallStateChange;
        // No call comes in and no media flows here, so these two are never raised.
#pragma warning disable CS0067
        public event EventHandler<CallStateEventArgs> CallMediaStateChange;
        public event EventHandler<CallStateEventArgs> IncomingCall;
#pragma warning restore CS0067

        public List<Account> Accounts { get; } = new List<Account>();

        public Account DefaultAccount { get; private set; }

        public Endpoint Endpoint { get; }

        /// <summary>
        /// The calls not yet ended, by ID.
        /// </summary>
        public Dictionary<int, Call> Calls { get; } = new Dictionary<int, Call>();

        public void addAccount(string user, string password, string host, int port)
        {
            DefaultAccount = new Account(this);
            Accounts.Add(DefaultAccount);
            DefaultAccount.Register();
        }

        internal void Raise(Action raise)
        {
            if (!Events.IsAddingCompleted)
            {
                Events.Add(raise);
            }
        }

        internal void OnAccountState(pjsip_status_code state)
        {
            AccountStateChange?.Invoke(this, new AccountStateEventArgs { State = state });
        }

        internal void OnCallState(Call call, pjsip_inv_state state)
        {
            CallStateChange?.Invoke(this, new CallStateEventArgs { State = state, Call = call });
        }

        public void Dispose()
        {
            Endpoint.hangupAllCalls();
            Events.CompleteAdding();
        }
    }
}
