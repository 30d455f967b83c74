// Stand-in for the Epic Online Services C# SDK (Epic.OnlineServices): results, ids and strings.
// Sign-in answers with one local user whose id and name come from LOCAL_USER_ID / LOCAL_USER_NAME
// (fixed test values when unset). No token or key is made; nothing leaves the machine.
using System;

namespace Epic.OnlineServices
{
    public enum Result
    {
        Success = 0,
        InvalidUser = 3,
        Canceled = 17,
        NotFound = 18,
        OperationWillRetry = 19,
    }

    public static class Common
    {
        public static bool IsOperationComplete(Result result)
        {
            return result != Result.OperationWillRetry;
        }
    }

    public enum ExternalCredentialType
    {
        Epic = 0,
        SteamSessionTicket = 2,
    }

    public enum ExternalAccountType
    {
        Epic = 0,
    }

    /// <summary>A string handed to and from the SDK; converts both ways with string.</summary>
    public sealed class Utf8String
    {
        readonly string value;

        public Utf8String(string value)
        {
            this.value = value ?? string.Empty;
        }

        public int Length => value.Length;

        public static implicit operator Utf8String(string value)
        {
            return value == null ? null : new Utf8String(value);
        }

        public static implicit operator string(Utf8String value)
        {
            return value?.value;
        }

        public override string ToString()
        {
            return value;
        }
    }

    public sealed class EpicAccountId
    {
        readonly string id;

        EpicAccountId(string id)
        {
            this.id = id ?? string.Empty;
        }

        public static EpicAccountId FromString(Utf8String accountIdString)
        {
            return new EpicAccountId(accountIdString);
        }

        /// <summary>
        /// Any non-empty string counts as valid here, where the SDK checks the id itself.
        /// </summary>
        public bool IsValid()
        {
            return id.Length > 0;
        }

        public Result ToString(out Utf8String outBuffer)
        {
            outBuffer = id;
            return IsValid() ? Result.Success : Result.NotFound;
        }

        public override string ToString()
        {
            return id;
        }

        public override bool Equals(object obj)
        {
            return obj is EpicAccountId other && other.id == id;
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }
    }

    public sealed class ProductUserId
    {
        readonly ulong number;

        internal ProductUserId(ulong number)
        {
            this.number = number;
        }

        public IntPtr InnerHandle => new IntPtr((long)number);

        public bool IsValid()
        {
            return number != 0;
        }

        public override string ToString()
        {
            return number.ToString("x32");
        }
    }

    public sealed class ContinuanceToken
    {
    }

    /// <summary>The signed-in user of this process.</summary>
    internal static class LocalUser
    {
        public static readonly ulong Number = ReadNumber();
        public static readonly string Name = Environment.GetEnvironmentVariable("LOCAL_USER_NAME") ?? "LocalPlayer";
        public static readonly EpicAccountId AccountId = EpicAccountId.FromString(Number.ToString("x32"));
        public static readonly ProductUserId ProductId = new ProductUserId(Number);

        static ulong ReadNumber()
        {
            ulong id;
            return ulong.TryParse(Environment.GetEnvironmentVariable("LOCAL_USER_ID"), out id) && id != 0 ? id : 1;
        }

        public static bool Is(EpicAccountId id)
        {
            return AccountId.Equals(id);
        }
    }
}
