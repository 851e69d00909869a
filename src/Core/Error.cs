/*
 * Carries a failure as code, message and optional detail, passed around as a value or raised as
 * SolneZoErrorException. The shared Empty instance means no error: Throw on it does nothing, and
 * it equals any other empty error. Every other instance comes from Create, CreateThrow or
 * CreateSafeThrow with a fresh unique id, and that id is what equality compares.
 */
using System;
using Openlabs.Mgcxm.Internal;
using SolneZo;
using SolneZo.Core;

namespace SolneZo.Core
{
    public class Error : IEquatable<Error>
    {
        public static readonly Error Empty = new Error();
        public readonly int errorCode = 0;
        public readonly string message = "";
        public readonly string detail = "";
        public readonly bool empty = true;
        public readonly UUID uuid = UUID.Empty;

        private Error()
        {
            uuid = UUID.Empty;
            empty = true;
            errorCode = 0;
            message = "";
            detail = "";
        }

        private Error(int errorCode, string message, string detail)
        {
            // A new id per instance means two errors with the same code and text are still unequal
            // under == and Equals.
            uuid = UUID.CreateUnique();
            empty = false;
            this.errorCode = errorCode;
            this.message = message;
            this.detail = detail;
        }

        public void Throw()
        {
            // Lets callers call Throw on any result, empty or not, without checking it first.
            if (empty) { return; }

            throw new SolneZoErrorException(this);
        }

        public static Error Create(int errorCode, string message, string detail = "") =>
            new Error(errorCode, message, detail);

        public static void CreateThrow(int errorCode, string message, string detail = "") =>
            new Error(errorCode, message, detail).Throw();

        public static void CreateSafeThrow(int errorCode, string message, string detail = "")
        {
            try
            {
                // The exception is thrown and caught right here, so the caller never sees it; it
                // only reaches the log.
                new Error(errorCode, message, detail).Throw();
            }
            catch (Exception ex)
            {
                Logger.Exception("Internal SolneZo Error", ex);
            }
        }

        /// <summary>
        /// Two nulls are equal. A single null operand makes the field access throw, and the catch
        /// turns that into false.
        /// </summary>
        public static bool operator ==(Error x, Error y)
        {
            try
            {
                if (ReferenceEquals(y, null) && ReferenceEquals(x, null)) return true;
                // Emptiness is checked before ids, so two empty errors are equal whatever their
                // ids, and an empty error never equals a non-empty one.
                if (x.empty && y.empty) return true;
                if (x.empty && !y.empty) return false;
                if (!x.empty && y.empty) return false;
                return x.uuid == y.uuid;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// The opposite of ==: two nulls give false, and a single null operand is caught and gives
        /// true.
        /// </summary>
        public static bool operator !=(Error x, Error y)
        {
            try
            {
                if (ReferenceEquals(y, null) && ReferenceEquals(x, null)) return false;
                if (x.empty && y.empty) return false;
                if (x.empty && !y.empty) return true;
                if (!x.empty && y.empty) return true;
                return x.uuid != y.uuid;
            }
            catch
            {
                return true;
            }
        }

        public override string ToString()
        {
            // Example: Create(3, "Failed", "Http Error 404") prints "(error code: 3) Failed,
            // Detail = Http Error 404"; a null or empty detail drops the suffix.
            return $"(error code: {errorCode}) {message}{(string.IsNullOrEmpty(detail) ? "" : $", Detail = {detail}")}";
        }

        public bool Equals(Error other)
        {
            return uuid == other.uuid;
        }
    }
}
