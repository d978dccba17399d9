/*
 * Serializable settings for P123 work: a login, a password kept as ASCII bytes, a ticker flag, two
 * wait values and a list of P123Item entries. The constructor fills defaults, and GetLastDate
 * finds an entry in the list and returns its LastUpdate.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QualaTra.P123
{
    [Serializable]
    public class P123Data
    {
        string login;
        byte[] password;
        bool isAddTickers;
        int waitBetweenRequests;
        int waitBetweenItems;

        List<P123Item> items;

        public P123Data()
        {
            Login = string.Empty;
            // Assigned directly so the field holds an array before the Password setter runs.
            password = new byte[0];
            Password = string.Empty;
            items = new List<P123Item>();

            isAddTickers = true;
            WaitBetweenRequest = 2;
            waitBetweenItems = 30;
        }

        public string Login
        {
            get { return login; }
            set { login = value; }
        }

        public string Password
        {
            get
            {
                try
                {
                    return Encoding.ASCII.GetString(password);
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
            set
            {
                try
                {
                    // A round trip turns non-ASCII characters into '?'; a null value makes
                    // GetBytes throw, which is caught, so the old bytes stay.
                    password = Encoding.ASCII.GetBytes(value);
                }
                catch (Exception)
                {
                }
            }
        }

        public bool IsAddTickers
        {
            get { return isAddTickers; }
            set { isAddTickers = value; }
        }
        public int WaitBetweenRequest
        {
            get { return waitBetweenRequests; }
            set { waitBetweenRequests = value; }
        }
        public int WaitBetweenItems
        {
            get { return waitBetweenItems; }
            set { waitBetweenItems = value; }
        }

        public List<P123Item> Items
        {
            get { return items; }
            set { items = value; }
        }

        public DateTime GetLastDate(P123Item item)
        {
            if (items != null)
            {
                // Matches the first entry by Equals; the date comes from the stored entry, not the
                // argument.
                int index = items.IndexOf(item);
                if (index >= 0)
                    return items[index].LastUpdate;
            }

            // MinValue means no entry: the list is null or lacks the item.
            return System.DateTime.MinValue;
        }
    }
}
