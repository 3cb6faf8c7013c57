/*
 * Sends support requests to Zendesk and searches its help articles, each as a coroutine hosted on
 * GCR.instance. A ticket is built from the nested serializable classes, turned into JSON with
 * JsonUtility and posted with a chart-configured URL and authorization header. A help query sends
 * the trimmed subject and the current language, pulls article titles and bodies from the JSON
 * reply, and then either opens the contact window when nothing matches or fills the help window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using System.Text.RegularExpressions;

public class ZenDeskHelper
{
    /// <summary>
    /// Zendesk custom field IDs, sent as the id of each ZDCustomField.
    /// </summary>
    private const string ZD_CUST_FIELD_ID_LANG       = "21682942";
    private const string ZD_CUST_FIELD_ID_MEMBERSHIP = "81188108";
    private const string ZD_CUST_FIELD_ID_USERNAME   = "76573108";
    private const string ZD_CUST_FIELD_ID_EMAIL      = "22784084";

    private class ZD_CUST_FIELD_MEMBERSHIP
    {
        private const string MEMBER     = "premium_account_status";
        private const string NON_MEMBER = "standard_account_status";
        private const string UNKNOWN    = "n_a_account_status";

        /// <summary>
        /// NonMember maps to the standard value, and Member or any other account type maps to the
        /// premium value.
        /// </summary>
        public static string FromAccountType(AccountType accountType)
        {
            switch(accountType)
            {
                case AccountType.NonMember:
                    return NON_MEMBER;
                case AccountType.Member:
                    return MEMBER;
            }
            return MEMBER;
        }
    }

    public static void SendZendeskTicket(string inSubject, string inName, string inEmail, string inMessage)
    {
        GCR.instance.StartCoroutine(DoSendZendeskTicket(inSubject, inName, inEmail, inMessage));
    }

    public static void SendZendeskHelpQuery(string inSubject, string inName)
    {
        GCR.instance.StartCoroutine(DoSendZendeskHelpQuery(inSubject, inName));
    }

    static private IEnumerator DoSendZendeskTicket(string inSubject, string inName, string inEmail, string inMessage)
    {
        List<ZDCustomField> customFields = new List<ZDCustomField>();

        // Custom fields are sent only when a user is loaded and a global chart flag is set;
        // otherwise the ticket carries an empty field list.
        if (UserInfo.Me.User != null &&
            GlobalChartData.GetBoolWithDefID("46953", false))
        {
            // A language ID of 0 leaves out the language field.
            if(UserInfo.Me.AccountLanguageId != 0)
            {
                customFields.Add(new ZDCustomField(ZD_CUST_FIELD_ID_LANG, LanguageIDUtil.GetZendDeskLanguageTicketFieldString(UserInfo.Me.AccountLanguageId)));
            }
            customFields.Add(new ZDCustomField(ZD_CUST_FIELD_ID_MEMBERSHIP, ZD_CUST_FIELD_MEMBERSHIP.FromAccountType(UserInfo.Me.User.accountType)));
            customFields.Add(new ZDCustomField(ZD_CUST_FIELD_ID_USERNAME, inName));
            customFields.Add(new ZDCustomField(ZD_CUST_FIELD_ID_EMAIL, inEmail));
        }

        ZDRequester requester = new ZDRequester(inName, inEmail);
        ZDComment comment = new ZDComment(inMessage);
        ZDTicket ticket = new ZDTicket(customFields, requester, comment, inSubject);
        ZDTicketFull fullTicket = new ZDTicketFull(ticket);

        // JsonUtility writes public fields by name, so the field names in the classes below become
        // the JSON keys, with the whole ticket nested under "ticket".
        string jsonDataString = JsonUtility.ToJson(fullTicket);

        // This is a bit of a hack.  Unity appears to have a bug where it will triple-apply escape characters to strings if the same string
        // is encoded multiple times over the lifetime of the app.  This means that zendesk would fail to find "/n" in messages, because it
        // would have it encoded 3x and would look like "/n/n/n".  Not totally sure why this happens, but hopefully this will be an okay fix to avoid
        // that unity issue.
        jsonDataString = jsonDataString.Replace("\\\\n", "\\n");

        // Encoded as UTF-8 to match the charset declared in the Content-Type header.
        byte[] postData = Encoding.UTF8.GetBytes(jsonDataString.ToCharArray());
        string url = URLChartData.GetUrlForCurrTierWithDefID("37363");

        Dictionary<string, string> headers = new Dictionary<string, string>()
            {
                {"Authorization", GlobalChartData.GetStringWithDefID("37364") },
                {"Content-Type", "application/json; charset=utf-8" }
            };

        // The empty callback means this method does nothing with the server's response.
        yield return GCR.instance.StartCoroutine(NetworkManager.WebRequestPost(url, postData, headers, (response) =>
            {
            }));
    }

    static private IEnumerator DoSendZendeskHelpQuery(string inSubject, string inName)
    {
        //Strip whitespace from beginning and end
        inSubject = inSubject.Trim();
        List<ZendeskArticle> articles = new List<ZendeskArticle>();

        // The subject is URL-escaped so spaces and symbols stay inside one query parameter; the
        // locale comes from the current language.
        yield return GCR.instance.StartCoroutine(NetworkManager.WebRequestGet(
            URLChartData.GetUrlForCurrTierWithDefID("34995") + "?query=" +
            WWW.EscapeURL(inSubject) + "&locale=" + LocalizationChartData.GetCurrentLanguageAbbreviation(),
            (response) =>
            {
                Regex tagRegex = new Regex("(<.*?>)", RegexOptions.Singleline);
                Regex lineBreakRegex = new Regex("\n", RegexOptions.Singleline);

                JsonReader reader = new JsonReader(response.text);

                string articleTitle = string.Empty;
                string articleBody = string.Empty;
                // Tokens are scanned in one flat pass: a string token "title" or "body" takes the
                // next token as its value, and each body completes one article using the latest
                // title seen.
                while (reader.Read())
                {
                    if (!(reader.Value is string))
                        continue;

                    switch ((string)reader.Value)
                    {
                        case "title":
                            reader.Read();
                            articleTitle = (string)reader.Value;
                            break;
                        case "body":
                            reader.Read();
                            // The non-greedy pattern removes each tag separately, so "<p>Hi
                            // <b>there</b></p>" becomes "Hi there"; each newline is then doubled.
                            articleBody = tagRegex.Replace((string)reader.Value, string.Empty);
                            articleBody = lineBreakRegex.Replace(articleBody, "\n\n");
                            articles.Add(new ZendeskArticle(articleTitle, articleBody));
                            break;
                    }
                }
                // With no results and no help window showing, the user goes straight to the
                // contact form and the help window is closed.
                if (articles.Count < 1 && UI_Window_ZendeskHelp.instance == null)
                {
                    UI_Window_ZendeskHelp_Contact.Open(inName, inSubject, false);
                    AJPWWindowManager.CloseWindow("UI_Window_Help", true);
                    return;
                }

                // Otherwise a new help window is filled in its open callback, or an existing one
                // is refreshed in place, possibly with an empty list.
                if (UI_Window_ZendeskHelp.instance == null)
                {
                    AJPWWindowManager.OpenWindow<UI_Window_ZendeskHelp>("UI_Window_ZendeskHelp",
                        (window) =>
                        {
                            window.SpawnArticles(articles);
                            window.SetTicketInformation(inName, inSubject);
                        });
                }
                else
                {
                    UI_Window_ZendeskHelp.instance.SpawnArticles(articles);
                    UI_Window_ZendeskHelp.instance.SetTicketInformation(inName, inSubject);
                }

            }));
    }

    /// <summary>
    /// A wrapper so the top level of the JSON is an object holding a single "ticket" key.
    /// </summary>
    [System.Serializable]
    class ZDTicketFull
    {
        public ZDTicket ticket;
        public ZDTicketFull(ZDTicket inTicket)
        {
            ticket = inTicket;
        }
    }

    [System.Serializable]
    class ZDTicket
    {
        public List<ZDCustomField> custom_fields;
        public ZDRequester requester;
        public ZDComment comment;
        public string subject;

        public ZDTicket(List<ZDCustomField> inCustomFields, ZDRequester inRequester, ZDComment inComment, string inSubject)
        {
            custom_fields = inCustomFields;
            requester = inRequester;
            comment = inComment;
            subject = inSubject;
        }
    }

    [System.Serializable]
    class ZDCustomField
    {
        public string id;
        public string value;

        public ZDCustomField(string inId, string inValue)
        {
            id = inId;
            value = inValue;
        }
    }

    [System.Serializable]
    class ZDRequester
    {
        public string name;
        public string email;
        public ZDRequester(string inName, string inEmail)
        {
            name = inName;
            email = inEmail;
        }
    }

    [System.Serializable]
    class ZDComment
    {
        public string body;
        public ZDComment(string inBody)
        {
            body = inBody;
        }
    }
}
