/*
 * Pairs a phone number with an optional name and formats them for display.
 */
using System;

namespace Contacts
{
    class PhoneEntry
    {
        private string phone;
        private string name;
        internal string Phone
        {
            get { return phone; }
            set { phone = value; }
        }

        internal string Name
        {
            get { return name; }
            set { name = value; }
        }
        internal PhoneEntry(string phone, string name) { Phone = phone; Name = name; }
        public override string ToString()
        {
            // A null or empty name gives just the number, or "" for a null number; otherwise "555"
            // and "Ann" give "555 (Ann)".
            if (String.IsNullOrEmpty(Name))
                return Phone != null ? Phone : "";
            else
                return Phone + " (" + Name + ")";
        }
    }
}
