// Stand-in for the pjsip types of the SIP stack (csipsdk and pjsip can't be had here): only the
// members SolteNix calls. There is no network and no audio: registration always answers 200, and a
// call stays CALLING until it is hung up. CALLING is raised inside makeCall, on the caller's thread;
// the registration's answer and DISCONNECTED come later, from SipManager's worker thread.
using System;
using System.Linq;
using System.Threading;
using csipsdk;

namespace pjsip
{
    public enum pjsip_inv_state
    {
        PJSIP_INV_STATE_NULL,
        PJSIP_INV_STATE_CALLING,
        PJSIP_INV_STATE_INCOMING,
        PJSIP_INV_STATE_EARLY,
        PJSIP_INV_STATE_CONFIRMED,
        PJSIP_INV_STATE_DISCONNECTED
    }

    public enum pjsip_status_code
    {
        PJSIP_SC_OK = 200,
        PJSIP_SC_MULTIPLE_CHOICES = 300,
        PJSIP_SC_REQUEST_TERMINATED = 487
    }

    public class UaConfig
    {
        public string userAgent;
    }

    public class EpConfig
    {
        public UaConfig uaConfig = new UaConfig();
    }

    /// <summary>
    /// There is no audio device, so volumes are accepted and go nowhere.
    /// </summary>
    public class AudDevManager
    {
        public void setInputVolume(uint volume) { }

        public void setOutputVolume(uint volume) { }
    }

    public class Endpoint
    {
        readonly SipManager Manager;
        readonly AudDevManager ADM = new AudDevManager();

        internal Endpoint(SipManager manager)
        {
            Manager = manager;
        }

        public AudDevManager audDevManager()
        {
            return ADM;
        }

        public void hangupAllCalls()
        {
            Call[] calls;
            lock (Manager.Calls)
            {
                calls = Manager.Calls.Values.ToArray();
            }
            foreach (Call call in calls)
            {
                call.hangup();
            }
        }
    }

    public class AccountInfo
    {
        public pjsip_status_code regStatus;
    }

    public class Account
    {
        readonly SipManager Manager;
        pjsip_status_code RegStatus;
        static int LastCallID;

        internal Account(SipManager manager)
        {
            Manager = manager;
        }

        public AccountInfo getInfo()
        {
            return new AccountInfo { regStatus = RegStatus };
        }

        public void Register()
        {
            RegStatus = pjsip_status_code.PJSIP_SC_OK;
            Manager.Raise(() => Manager.OnAccountState(RegStatus));
        }

        /// <summary>
        /// Raises CALLING before it returns, as the stack does when it sends the INVITE. The call is
        /// held in CALLING until hangup or hangupAllCalls ends it.
        /// </summary>
        public Call makeCall(string number)
        {
            Call call = new Call(Manager, Interlocked.Increment(ref LastCallID));
            lock (Manager.Calls)
            {
                Manager.Calls.Add(call.ID, call);
            }
            Manager.OnCallState(call, pjsip_inv_state.PJSIP_INV_STATE_CALLING);
            return call;
        }
    }

    public class CallInfo
    {
        public int lastStatusCode;
    }

    public class CallSendDtmfParam
    {
        public string digits;
    }

    public class Call
    {
        readonly SipManager Manager;
        int LastStatusCode;

        internal Call(SipManager manager, int id)
        {
            Manager = manager;
            ID = id;
            State = pjsip_inv_state.PJSIP_INV_STATE_CALLING;
        }

        public int ID { get; }

        public pjsip_inv_state State { get; private set; }

        public CallInfo getInfo()
        {
            return new CallInfo { lastStatusCode = LastStatusCode };
        }

        /// <summary>
        /// Ends a call that is still held; a call already ended is left as it is.
        /// </summary>
        public void hangup()
        {
            lock (Manager.Calls)
            {
                if (!Manager.Calls.Remove(ID))
                {
                    return;
                }
                State = pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED;
                LastStatusCode = (int)pjsip_status_code.PJSIP_SC_REQUEST_TERMINATED;
            }
            Manager.Raise(() => Manager.OnCallState(this, pjsip_inv_state.PJSIP_INV_STATE_DISCONNECTED));
        }

        // No media flows, so tones and the transmit and receive switches change nothing.
        public void sendDtmf(CallSendDtmfParam prm) { }

        public void stopTransmit() { }

        public void startTransmit() { }

        public void stopRecieve() { }

        public void startRecieve() { }
    }

    public class RumtimeException : Exception
    {
        public int status;
        public string reason;
    }
}
