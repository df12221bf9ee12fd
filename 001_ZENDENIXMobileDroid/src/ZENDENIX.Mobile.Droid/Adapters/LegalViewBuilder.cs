/*
 * Builds a settings screen that shows three legal documents, one at a time, inside a single
 * WebView, with three tab buttons to switch between them. Create inflates or reuses the layout,
 * stores it in the inherited view field, optionally hides the header group, fills the promise
 * text, and then wires the WebView's link handler and the tabs, in that order, because the tab
 * callback writes into the WebView. Each tab change loads a built-in HTML page into the WebView
 * and records an analytics event. Links tapped inside a page either open the dialer or an email
 * app, or switch to another tab by matching substrings of the URL. Populate picks a tab after
 * creation, and Dispose destroys the WebView before running the base cleanup.
 */
using System;
using Android.Webkit;
using Android.Widget;
using Android.Views;
using ZENDENIX.Mobile.Droid.Activities;
using ZENDENIX.Mobile.Droid.Controls;
using ZENDENIX.Mobile.Shared;
using Android.Content;
using Android.Net;
using Uri = Android.Net.Uri;
using static ZENDENIX.Mobile.Shared.CommonEnums;
using Android.Text;
using System.Collections.Generic;
using System.Text;

namespace ZENDENIX.Mobile.Droid.Adapters
{
    /// <summary>
    /// Relies on the inherited view field, which Create sets and which SetupWebView and SetupTabs
    /// read, and on the base Dispose. An instance holds one tab manager and one WebView. Both stay
    /// null until Create has run, so Create must come before Populate or any tab or link activity.
    /// </summary>
    public class LegalViewBuilder : SettingsViewBuilderBase
    {
        /// <summary>
        /// Assigned in SetupTabs and read by Populate and by the WebView link handler. Because it
        /// is null before Create, calling Populate first ends in a NullReferenceException.
        /// </summary>
        TabManager tabManager;
        /// <summary>
        /// The one WebView that all three tabs share as their container. The tab callback replaces
        /// its whole document on every tab change, and Dispose destroys it. It stays null until
        /// SetupWebView runs, which is why Dispose checks it before use.
        /// </summary>
        WebView webView;

        /// <summary>
        /// Does no setup. Layout lookup, the WebView and the tabs all wait for Create.
        /// </summary>
        public LegalViewBuilder() { }

        /// <summary>
        /// Returns the view it was given, or a newly inflated one when that is null. A reused view
        /// skips inflation but is still fully re-wired. The promise text is set again, the WebView
        /// gets a new client, and a new TabManager is built, so calling Create twice on the same
        /// builder replaces the earlier tab manager.
        /// </summary>
        public View Create(View view, bool showHeader)
        {
            // Only a null view triggers inflation. The legal layout is inflated through the
            // current activity's layout inflater service with a null root, so it gets no parent
            // layout parameters until the caller attaches it somewhere.
            if (view == null)
            {
                var inflater = (LayoutInflater)ApplicationContext.Activity.GetSystemService(Context.LayoutInflaterService);
                view = inflater.Inflate(Resource.Layout.legal, null);
            }

            // Must happen before SetupWebView and SetupTabs, since both find their child views
            // through this inherited field rather than through the parameter.
            this.view = view;

            // Gone removes the header group from layout entirely rather than just making it
            // transparent, so the space it would take is reclaimed. When showHeader is true, this
            // code leaves the group's visibility as it already is.
            if (!showHeader)
                view.FindViewById<ViewGroup>(Resource.Id.legalView).Visibility = ViewStates.Gone;

            // The HTML string goes through HtmlExtensions.ToHtml and into TextFormatted, so the
            // bold tag and line break render as styled text rather than showing as raw markup. It
            // is set on every Create, so a reused view gets the same text again.
            view.FindViewById<TextView>(Resource.Id.ourPromiseTv).TextFormatted = HtmlExtensions.ToHtml("<b>Our Promise</b><br/>\nThis mobile application collects usage information to create a better experience for our users. We take the responsibility of handling that data very seriously. Your privacy, security and data are important to us. We promise to never sell your data or sell you products. For more details, please read the policies:");

            // SetupWebView runs first so that the webView field is already assigned before any tab
            // change, including the UpdateVisibleTab(0) at the end of SetupTabs, reaches the tab
            // callback that calls webView.LoadData. The link handler reads tabManager, which is
            // assigned second, but only when a link is tapped, and by then Create has finished.
            SetupWebView();
            SetupTabs();

            return view;
        }

        /// <summary>
        /// A null argument becomes 0 through GetValueOrDefault, which selects the Terms of Use tab.
        /// The indices match the ones the link handler uses: 0 for terms of use, 1 for the privacy
        /// policy and 2 for the California notice. For example, Populate(2) shows the California
        /// page, and Populate(null) falls back to the first tab.
        /// </summary>
        public void Populate(int? visibleTab)
        {
            tabManager.UpdateVisibleTab(visibleTab.GetValueOrDefault());
        }

        /// <summary>
        /// Looks up the WebView in the inflated layout and gives it a LegalWebView client built
        /// around a callback that receives the URL of a link. Every rule below lives in that
        /// callback, tested in order: dial links, then email links, then the three policy
        /// substrings.
        /// </summary>
        void SetupWebView()
        {
            webView = view.FindViewById<WebView>(Resource.Id.legalWebView);
            webView.SetWebViewClient(new LegalWebView(url =>
            {
                // The activity is read when a link fires rather than when the client is created,
                // so the dialer, email launch and warning dialog use whichever activity
                // ApplicationContext holds at tap time.
                var activity = ApplicationContext.Activity;

                // This test comes before every other one, so a phone link is never checked against
                // the policy substrings. The match is a substring test, not a prefix test.
                // Intent.ActionDial opens the dialer with the number filled in and does not place
                // the call itself.
                if (url.Contains("tel:"))
                {
                    // Hand off to number dialer, don't end activity
                    activity.StartActivity(new Intent(Intent.ActionDial, Uri.Parse(url)));
                    // Returning here stops the email and tab checks from running for this URL.
                    return;
                }

                // Reached only for URLs without the dial marker. Like the dial test, this is a
                // plain substring match.
                if (url.Contains("mailto:"))
                {
                    // Hand off to email, don't end activity
                    var email = url.Replace("mailto:", "");
                    // Stripping the scheme text leaves only the address. For example, a link made
                    // of the scheme followed by an address yields just that address, which becomes
                    // the sole entry of the recipient array passed to
                    // IntentHelper.CreateEmailIntent. TryLaunchIntent reports through its boolean
                    // result whether an app took the intent.
                    var success = activity.TryLaunchIntent(IntentHelper.CreateEmailIntent(new string[] { email }, "ZENDENIX Mobile", string.Empty));
                    // Only a failed launch leads to the warning. When an email app accepts the
                    // intent, nothing else is shown.
                    if (!success)
                    {
                        // The warning text comes from the email_prompt_bodytext string resource
                        // and is shown with the short toast length.
                        var dialogBuilder = activity.NotificationDialogBuilder();
                        dialogBuilder.Warning(activity.Resources.GetString(Resource.String.email_prompt_bodytext), ToastLength.Short);
                    }

                    // Returning here keeps an email link from also being matched against the
                    // policy substrings below.
                    return;
                }

                // Maps URL substrings to tab indices in the order the tabs are added in SetupTabs.
                // For example, the terms-of-use link on the privacy page selects index 0, which is
                // expected to run the tab callback and reload the WebView with the terms page. A
                // URL that contains none of the three substrings falls through every branch, and
                // this handler does nothing more with it.
                if (url.Contains("terms-of-use")) tabManager.UpdateVisibleTab(0);
                else if (url.Contains("privacy-policy")) tabManager.UpdateVisibleTab(1);
                else if (url.Contains("ca-policy")) tabManager.UpdateVisibleTab(2);
            }));
        }

        /// <summary>
        /// Builds the tab manager with a change callback and a true flag, registers three tabs, and
        /// selects the first one. The order of the AddTab calls sets the 0, 1, 2 indices that both
        /// Populate and the link handler depend on, so reordering them would point those numbers at
        /// different pages.
        /// </summary>
        void SetupTabs()
        {
            // The callback gets both an index and a tab type, but only the type decides which page
            // is loaded and what the analytics event records. The index parameter is not read.
            tabManager = new TabManager(tabChanged: (index, tabType) =>
            {
                // Starts empty, so a tab type that matches no case below loads a blank document
                // but is still logged to analytics.
                var html = "";

                // Picks one of three inline HTML documents by tab type. Each one is a full,
                // standalone page, because LoadData replaces the whole WebView document on every
                // tab change.
                switch (tabType)
                {
                    case TabType.SettingsTermsOfUse:
                        // The terms page carries its own style block for headings and links. Its
                        // attributes use single quotes, so this verbatim string needs no doubled
                        // double quotes; adding a double quote inside it would mean doubling it.
                        // Its links to the other two policies contain the privacy-policy and
                        // ca-policy substrings, which the link handler turns into tab switches,
                        // and its phone and email links reach the dialer and email branches.
                        html = @"
<style>
h4 { font-style: italic; }
a { color: #3876bf;; text-decoration: none; }
</style>

<h4>1.   Introduction</h4>
<p>
    Welcome to the Brightfield Data®, LLC (“ZENDENIX”) mobile application (“Site”). Please read these Terms of Use carefully before accessing any part of the Site.
</p>
<p>
    Your access to, and use of the Site, including the materials and information accessible on and from the Site, constitutes your agreement to accept and comply with these Terms of Use, including any modifications that may be made in the future as provided for hereinafter. For a further understanding of the rules governing the Site, you should also review ZENDENIX’s <a href='https://www.brightfield.example/privacy-policy'>Privacy Policy</a>, and for California residents, ZENDENIX’s <a href='https://www.brightfield.example/ca-policy'>Privacy Notice for California Residents</a>. If you do not agree with these Terms of Use, you are not permitted to access or otherwise use the Site. Each time you use the Site, you reaffirm your acceptance of the then-current Terms of Use. If you do not wish to be bound by these Terms of Use, you must discontinue using the Site.
</p>

<h4>2.   License and Use Restrictions</h4>
<p>2.1  Subject to the terms and conditions of this Terms of Use, ZENDENIX hereby grants to you a non-exclusive, non-transferable, limited license to access and make use of the Site and the data ZENDENIX makes available to you (“Licensed Materials”) in order to (i) market your personal services to your clients and prospective clients, (ii) facilitate your respective real property transactions, and (iii) assist in the training and support of other authorized ZENDENIX users.</p>
 
<p>2.2  ZENDENIX's grant of license under Section 2.1 is expressly conditioned on your assurance that you will not offer or provide products containing any Licensed Materials or information derived therefrom to the general public or others for sale or otherwise including via unrestricted access to any Website, newsletter, advertisement, or other communication. Rather, you will only make the Licensed Materials or information derived therefrom available in a manner consistent with your level of access pursuant to the ZENDENIX Authorized Website User Access Policy  on the condition that (a) all use of the Licensed Materials and all products and materials derived therefrom is on an “AS IS”, “AS AVAILABLE” basis; (b) ZENDENIX and its licensors will not be liable for any claim or loss resulting from the content of, errors or omissions in, or the end user's use of the information contained in or retrieved from the Licensee Materials; and (c) any use of the Licensed Materials is subject to these Terms of Use.</p>

<p>2.3  Use of the Licensed Materials in products or services designed or sold for any purpose other than expressly specified in Section 2.1 is specifically excluded from the license granted in these Terms of Use and requires the prior written consent of ZENDENIX. The rights granted under these Terms of Use specifically exclude the right to: (a) directly or indirectly, sell, distribute, sublicense, create marketing/lead generation lists, or make derivative works of any of the Licensed Materials, or any portion thereof, in bulk to any person or entity without the prior written consent of ZENDENIX; and (b) provide the Licensed Materials to any party for commercial resale or for any purpose other than such party's internal use.</p>

<p>2.4  It is your sole responsibility to ensure your use of the Licensed Materials complies with all federal, state, and local laws and regulations.</p>

<p>2.5  You agree to keep confidential the log-in password(s) associated with accessing the Site. You are solely responsible for maintaining the security of your username and password. If you believe your username or password is being misused, you agree to contact ZENDENIX at <a href='mailto:support@brightfield.example'>support@brightfield.example</a>.</p>
 
<p>2.6  No portion of the Site may be reproduced, duplicated or copied without the express written consent of ZENDENIX. You may not reverse engineer or decompile any of the software or algorithms available on the Site. This license does not include the right to grant access, directly or indirectly, to any third party.</p>

<p>2.7  Systematic retrieval of information from the Site is expressly prohibited. ZENDENIX reserves the right to implement limitations on the amount of information that can be provided to you.</p>

<p>2.8  The Licensed Materials will not be used for any purpose covered by the Fair Credit Reporting Act (15 U.S.C. 1681 et seq.) (“FCRA”), Federal Trade Commission interpretations of the FCRA, or similar state statutes.</p>

<p>2.9  The license in Section 2.1 includes the “Mailing Labels” functionality offered by ZENDENIX, through which you may export property information to create mailing labels for lead generation and marketing purposes. You may only export property information for up to 2,000 properties per month. It is your sole responsibility to ensure compliance with the necessary federal, state, and local laws and regulations.</p>

<h4>3.   Warranties</h4>
<p>3.1  ZENDENIX warrants that the Licensed Materials will be as current and complete as may be reasonably achieved using the source data licensed by ZENDENIX in the ordinary course of its business. You understand and agree that: (a) your use of the Site is at your own risk; (b) availability, completeness and format of data elements varies from county to county; and (c) the presence of specific data content does not necessarily ensure completeness or accuracy of such data. You may notify ZENDENIX of purported errors in the Licensed Materials, and, in response, ZENDENIX will research such matter(s) and, if possible, correct the Licensed Materials.</p>

<p>3.2  Any home valuation provided via the Site has not been prepared, evaluated, or reviewed by a licensed, professional appraiser. The valuations are generated by use of proprietary computer software that assembles publicly available property records and certain proprietary data to arrive at an approximate estimate of home valuation and they should not be relied upon as an appraisal report of the market value of the subject property prepared by a licensed professional appraiser.</p>

<p>3.3  EXCEPT AS OTHERWISE EXPRESSLY STATED HEREIN, THE LICENSED MATERIALS AND THE MEDIUM ON WHICH THEY ARE PROVIDED TO YOU ARE PROVIDED ON AN “AS IS”, AS AVAILABLE BASIS, AND ZENDENIX EXPRESSLY DISCLAIMS ALL WARRANTIES, EXPRESS OR IMPLIED, WITH RESPECT TO THE LICENSED MATERIALS AND THE MEDIUM ON WHICH THEY ARE PROVIDED TO YOU, INCLUDING, WITHOUT LIMITATION, WARRANTIES OF MERCHANTABILITY AND FITNESS FOR A PARTICULAR PURPOSE. NO ORAL OR WRITTEN INFORMATION OR ADVICE GIVEN BY ZENDENIX OR ANY OF ITS EMPLOYEES OR REPRESENTATIVES WILL CREATE A WARRANTY OR IN ANY WAY INCREASE THE SCOPE OF THE WARRANTIES TO YOU PROVIDED HEREIN.</p>

<h4>4.    Limitation of Liability/Indemnification</h4>
<p>4.1  Except as otherwise expressly set forth in this Terms of Use, ZENDENIX, any company affiliated with ZENDENIX, or any officer, director, employee, agent, subcontractor, successor or assign of ZENDENIX or any such company will not be liable to you for any loss, injury, claim, liability or damage of any kind resulting in any way from (a) error or omissions in Licensed Materials, (b) use of Licensed Materials by you or any party receiving any Licensed Materials from you directly or indirectly or (c) the content of Licensed Materials as provided by ZENDENIX through the Site and under this Terms of Use.</p>

<p>4.2  ZENDENIX’s entire liability and your exclusive remedy with respect to any dispute with ZENDENIX (including without limitation your use of the Licensed Materials) is to discontinue your use of the Site. To the fullest extent allowed by applicable law, you hereby waive, disclaim and release ZENDENIX, its parent ETA, any subsidiaries and affiliates, and their respective officers, directors, employees, agents, successors, and assigns, from all claims of any kind (specifically including any and all claims for actual, direct, indirect, incidental, consequential, punitive or exemplary damages, attorneys’ fees and costs, or claims for interest, even if ZENDENIX is advised of the possibility of such damages), related to, in connection with or arising from, directly or indirectly, your access to (or inability to access) the Site or the use of any material or information contained on or provided through the Site and under this Terms of Use.</p>

<p>4.3  You agree to defend, indemnify and hold harmless ZENDENIX, its licensors, and their respective directors, officers, employees, parents, and agents from and against all claims, liabilities, losses, damages, obligations, costs, and expenses, including, without limitation, attorneys' fees, arising out of or related to: (a) your access to the Site, (b) your use of the Licensed Materials in violation of these Terms of Use, (c) any actual or alleged violation or breach by you of these Terms of Use, (d) any actual or alleged breach of any representation, warranty or covenant that you made to ZENDENIX, and (e) your acts or omissions, including, without limitation, the infringement or other violation by you of any intellectual property or other right of any person or entity. ZENDENIX reserves the right, at its own expense and in its sole discretion, to assume the exclusive defense and control of any matter otherwise subject to indemnification by you. In that event, and only in such event, will you have no further obligation to provide indemnification for ZENDENIX in that matter.</p>

<h4>5.     Intellectual Property</h4>
<p>5.1  ZENDENIX is a trademark of Brightfield Data®, LLC. ZENDENIX owns all right and title, including any applicable copyright, to the arrangement of the content on the Site.</p>

<p>5.2  You acknowledge that ZENDENIX has expended considerable time, effort and funds to compile Licensed Materials. Title to Licensed Materials will at all times remain in ZENDENIX, including its licensors, and you will have no rights therein except as provided in these Terms of Use.</p>

<p>5.3  ZENDENIX permits you to use its name, logo, links, and brand only in conjunction with the products and services that are provided to you as an authorized user of ZENDENIX. You may not alter or remove these marks from any Licensed Materials.</p>

<p>5.4  ZENDENIX has agreements with third party licensors that may require the display of the licensors’ brand marks or copyright notices on certain content. You may not alter or remove these marks from any Licensed Materials.</p>

<h4>6. Privacy and Data Collection</h4>
<p>You will comply with the <a href='https://www.brightfield.example/privacy-policy'>Privacy Policy</a> on the ZENDENIX Site and all applicable privacy and information security laws including, but not limited to, security breach notification laws. Browser cookies, including third-party cookies, are required to access the Site. As a result of using the Site, ZENDENIX may collect usage data from you in accordance with the <a href='https://www.brightfield.example/privacy-policy'>Privacy Policy</a> and may use such data for internal purposes and for incorporation into ZENDENIX’s products and services. For California residents, please see more information on our collection of your usage data in ZENDENIX’s <a href='https://www.brightfield.example/ca-policy'>Privacy Notice for California Residents</a>.</p>

<h4>7. User Generated Content</h4>
<p>ZENDENIX may grant you the ability to revise information related to properties displayed on the Site (User Generated Content). By posting User Generated Content to the Site, you grant ZENDENIX, its parent, subsidiaries, affiliates, and third-party licensees a nonexclusive, perpetual, irrevocable, sub-licensable, royalty-free license to use, store, display, publish, transmit, transfer, distribute, reproduce, aggregate, and create derivative works of the User Generated Content for any purpose in any form, medium, or technology now known or later developed. The provisions of this Section 7 are intended to apply only to User Generated Content and not to information provided through the Multiple Listing Service in which you participate. That information is governed by a separate agreement between the Multiple Listing Service and ZENDENIX. ZENDENIX is not responsible and cannot be held liable for any User Generated Content.</p>

<h4>8. Termination</h4>
<p>ZENDENIX may restrict, suspend, or terminate your access to the Site at any time, including, without limitation, (a) immediately upon notice to you in the event that you fail to remain in good standing with ETA or are no longer a participant or subscriber of a cooperating MLS; (b) immediately upon notice to you in the event that you are using the Licensed Materials (or any portion thereof) in any way other than as expressly permitted by this Terms of Use; or (c) immediately upon notice to you in the event that you breach this Terms of Use.</p>

<h4>9. Arbitration</h4>
<p>9.1  The parties will attempt to settle any controversy or claim arising out of or relating to this Terms of Use, or the breach thereof, through friendly consultation between the parties. If within thirty (30) days from the initial receipt by the allegedly offending party of notice of the controversy, claim or breach (the “Consultation period”) settlement cannot be reached, the controversy or claim will be settled by binding arbitration conducted before a single arbitrator who is knowledgeable in commercial law and laws and practices regarding information/database licensing. The arbitration will be conducted in accordance with the then applicable Commercial Arbitration Rules of the American Arbitration Association, and judgment upon the award rendered by the arbitrator may be entered in any court having jurisdiction thereof. Each party will bear its own costs and expenses, including fees and expenses of counsel, associated with the arbitration. The arbitrator will not be empowered to award punitive damages except for willful misconduct.</p>

<p>9.2  The provision of Section 9.1 will not prohibit either party from instituting an action for or obtaining an equitable remedy.</p>

<h4>10.  Confidentiality</h4>
<p>If you use the Site, and subject to the authorized uses set forth in Section 2.1 of these Terms of Use, you will be responsible for maintaining the confidentiality of such Licensed Materials.</p>

<h4>11. Updates and Revisions to Terms of Use and Site</h4>
<p>ZENDENIX reserves the right at any time to modify or discontinue, temporarily or permanently, the Site (or any part thereof) with or without notice to you. You acknowledge that ZENDENIX will not be liable to you or to any third party for any modification, suspension or discontinuance of the Site. In addition, ZENDENIX may update and/or revise these Terms of Use at any time, and from time to time, with or without notice to you, and you agree to be bound by such updates, modifications and/or revisions. Updates and revisions will be incorporated from time to time into these Terms of Use, and you are responsible for reviewing these Terms of Use from time to time to ensure compliance if you continue to use the Site after such Terms of Use have been updated. To the extent notices are issued, you agree to accept notices electronically.</p>

<h4>12. Injunctive Relief</h4>
<p>You acknowledge that any use of the Licensed Materials which is not in accordance with the terms of these Terms of Use or any violation of the restrictions imposed on its use of the Licensed Materials would cause irreparable harm to ZENDENIX for which there would be no adequate remedy at law. Accordingly, you agree that in the event of any such violation, ZENDENIX will be entitled to immediate injunctive relief (temporary, preliminary or permanent, as the case may be) against you, in addition to such other rights and remedies to which it may be entitled by law. In the event any such injunction is entered, you will pay the reasonable expenses incurred by ZENDENIX in obtaining such injunction, including, without limitation, reasonable attorneys’ fees.</p>

<h4>13. Miscellaneous</h4>
<p>13.1 The provisions of these Terms of Use addressing disclaimers of representations and warranties, limitation of liability, indemnity obligations, intellectual property, injunctive relief, arbitration and governing law will survive the termination of these Terms of Use.</p>

<p>13.2 These Terms of Use constitute the entire agreement between ZENDENIX and you regarding the subject matter of these Terms of Use, and supersede all previous written or oral agreements. The Terms of Service will be governed by and construed in accordance with the laws of the State of Illinois, without regard to its conflict of laws rules. You expressly agree that the exclusive jurisdiction for any claim or dispute under the Terms of Service and or your use of the Site resides in the courts located in the County of Cook, in the State of Illinois, and you further expressly agree to submit to the personal jurisdiction of such courts for the purpose of litigating any such claim or action. The foregoing provision may not apply to you depending on the laws of your jurisdiction. If ZENDENIX fails to insist upon or enforce strict performance by you of any provision of these Terms of Use, or to exercise any right under these Terms of Use, such a failure will not be construed as a waiver or relinquishment to any extent of ZENDENIX’s right to assert or rely upon any such provision or right in that or any other instance. The section headings used herein are for convenience only and will not be given any legal import.</p>

<p>13.3 The Site is controlled by or on behalf of ZENDENIX within the United States of America and ZENDENIX makes no representation that the material and information on the Site are appropriate or available for use in other locations, and access to them from territories where such material and information is illegal is prohibited. Those who choose to access the Site from other locations do so on their own initiative and are responsible for compliance with applicable local laws.</p>

<p>13.4 If any one or more of the terms or provisions of these Terms of Use is deemed unlawful, void or for any reason unenforceable by any court in any jurisdiction, then any such term(s) or provision(s) will be deemed severable from the remaining terms or provisions in such jurisdiction and will not affect the validity and enforceability of such remaining terms or provisions.</p>

<p>13.5 These Terms of Use constitute the entire agreement of the parties relating to the subject matter hereof and supersedes all prior communications, understandings and agreements, oral or written.</p>

<h4>14. DMCA disclaimer</h4>
<p>If you contend that any aspect of the Site infringes on your copyright, pursuant to the Digital Millennium Copyright Act of 1998, Title 17 of the United States Code 512, notice of any claimed copyright infringement should include the following information:</p>

<ul>
<li>A description of the copyrighted work that you claim has been infringed;</li>
<li>A description of where the material that you claim is infringing is located on the Site;</li>
<li>Your address, telephone number and email address;</li>
<li>A statement by you that you have a good-faith belief that the disputed use is not authorized by the copyright owner, its agent or the law;</li>
<li>A statement by you, made under penalty of perjury, that the above information in your notice is accurate and that you are the owner of the copyright at issue or are authorized to act on the copyright owner's behalf; and</li>
<li>An electronic or physical signature of the person authorized to act on behalf of the owner of the copyright at issue.</li>
</ul>

<p>The notice should be sent to the ZENDENIX Copyright Agent:</p>

<p>
<b>Postal Address:</b><br/>
Brightfield Data, LLC<br/>
100 Example St.<br/>
Springfield, IL 62701<br/>
<b>Phone:</b> <a href='tel:555-555-0100'>555-555-0100</a><br/>
<b>Email:</b> <a href='mailto:copyrightagent@brightfield.example'>copyrightagent@brightfield.example</a>
</p>";
                        break;
                    case TabType.SettingsPrivacyPolicy:
                        // The privacy page repeats the same style block, because each loaded
                        // document stands alone and shares no styles with the previous one. Its
                        // link containing terms-of-use switches to tab 0, its ca-policy link
                        // switches to tab 2, and its email link goes to the email branch of the
                        // handler.
                        html = @"
<style>
h4 { font-style: italic; }
a { color: #3876bf;; text-decoration: none; }
</style>

<p>Welcome to the Brightfield Data®, LLC (“ZENDENIX”) mobile application  (“Site”). We at ZENDENIX recognize and respect the privacy expectations of our users. We believe that making you aware of how we collect information about you and about your usage of the Site, how we use that information, and who we share that information with will form the basis for a relationship of trust between ZENDENIX and you. This Privacy Policy provides that explanation. By using ZENDENIX’s Site, you consent to ZENDENIX’s processing your information as set forth in this Privacy Policy, the <a href='https://www.brightfield.example/ca-policy'>Privacy Notice for California Residents</a> (if applicable), and any amendments to either. We reserve the right to change this Privacy Policy from time to time.</p>

<h4>Collection of Information</h4>

<p>When you access and use the Site, it may use technology to automatically collect certain information about you, including your activities over time and across third-party websites, apps or other online services. This is called “behavioral tracking.” <b>ZENDENIX does not respond to “do not track” signals at this time.</b></p>

<p>In the course of our business, we may collect information from:</p>

<ul>
<li>Your usage of the Site;</li>
<li>Communications, applications, or other forms we receive from you or your authorized representative;</li>
<li>Your transactions with, or from the services performed by, us, our affiliates, or others including our parent, the Example Trade Association® (“ETA”);</li>
<li>An MLS (or broker) of which you are a participant/subscriber.</li>
<li>“Cookies” that are used to store and track your preferences in order to provide you with customized and personalized services. A cookie is data sent to your Internet browser from a Web server and stored on your computer hard drive. Cookies make your Web experience easier by storing usage patterns and preferences. Cookies are used by most Internet websites and mobile applications. Cookies are required to use ZENDENIX’s Site, including third-party cookies that provide ZENDENIX with usage tracking services, in order to personalize your use of the Site and to create content derived from your usage behavior.</li>

<h4>Usage and Disclosure</h4> 
<p>In general, ZENDENIX uses the information collected to provide services and to communicate with you. ZENDENIX will only share information in the following circumstances:</p>

<ul>
<li>When you consent or direct ZENDENIX to share the information;</li>
<li>When ZENDENIX provides information to ETA, affiliated companies, service or content providers pursuant to an agreement or to manage and use on our behalf;</li>
<li>When necessary to comply with a legal requirement or to protect the rights, property, or personal safety of ZENDENIX, its users, or the public against harm;</li>
<li>To enforce or investigate a potential violation of the <a href='https://www.brightfield.example/terms-of-use'>Terms of Use</a>;</li>
<li>To detect, prevent, or otherwise respond to fraud, security; or technical concerns; or</li>
<li>In the event that ZENDENIX or ETA is involved in a merger, acquisition, or any form of sale of some or all of its business, your information may be shared with its successor or assigns.</li>
</ul>

<h4>Third Party Websites</h4>
<p>ZENDENIX may include links to the websites of other entities. These third-party websites may collect personal information about visitors and users, and this ZENDENIX Privacy Policy does not govern collection and use of any such personal information. By accessing any link to websites of other entities via ZENDENIX’s Site, you acknowledge and agree that your identification information with ZENDENIX may be shared with such third party. Please review the privacy policy of each third party for relevant terms regarding collection and use of any personal information by such third party.</p>

<h4>Contacting ZENDENIX</h4>
<p>If you have any questions about this ZENDENIX Privacy Policy, or the privacy practices of ZENDENIX, please contact us at <a href='mailto:support@brightfield.example'>support@brightfield.example</a>.</p>";
                        break;
                    case TabType.SettingsCaPrivacy:
                        // The California page adds table rules for borders, padding and centered
                        // cells, which its category table needs, along with a non-italic heading
                        // class. Its privacy-policy links switch to tab 1, and its phone and email
                        // links go through the dialer and email branches.
                        html = @"
<style>
h4 { font-style: italic; }
h4.non-italic { font-style: normal; }
a { color: #3876bf; text-decoration: none; }
table { border-collapse: collapse; }
table th, table td { border: solid 1px #000; padding: 5px; }
table td.center { text-align: center; }
</style>

<h4 class='non-italic'>PRIVACY NOTICE FOR CALIFORNIA RESIDENTS</h4>

<p>Effective Date: April 1, 2020</p>

<p>Last Reviewed on: April 1, 2020</p>

<p>This Privacy Notice for California Residents (“Notice”) supplements the information contained in Brightfield Data®, LLC’s (“ZENDENIX” or “We”) <a href='https://www.brightfield.example/privacy-policy'>Privacy Policy</a> and applies solely to all visitors, users, and others who reside in the State of California (“consumers” or “you”). We adopt this Notice to comply with the California Consumer Privacy Act of 2018 (CCPA) and any terms defined in the CCPA have the same meaning when used in this Notice.</p>

<p>This Notice does not apply to employment-related personal information collected from California-based employees, job applicants, contractors, or similar individuals.</p>

<h4>Information We Collect</h4>

<p>We collect information that identifies, relates to, describes, references, is reasonably capable of being associated with, or could reasonably be linked, directly or indirectly, with a particular consumer, household, or device (“personal information“). Personal information does not include:</p>

<ul>
<li>Publicly available information from government records.</li>
<li>Deidentified or aggregated consumer information.</li>
</ul>

<p>In particular, we have collected the following categories of personal information from consumers within the last twelve (12) months</p>

<table>
<thead>
<tr>
<th>Category</th>
<th>Examples</th>
<th>Collected</th>
</tr>
</thead>
<tbody>
<tr>
<td>A. Identifiers.</td>
<td>A real name, alias, postal address, unique personal identifier, online identifier, Internet Protocol address, email address, account name, Social Security number, driver's license number, passport number, or other similar identifiers.</td>
<td class='center'>X</td>
</tr>
<tr>
<td>B. Personal information categories listed in the California Customer Records statute (Cal. Civ. Code § 1798.80(e)).</td>
<td>
    A name, signature, Social Security number, physical characteristics or description, address, telephone number, passport number, driver's license or state identification card number, insurance policy number, education, employment, employment history, bank account number, credit card number, debit card number, or any other financial information, medical information, or health insurance information.
    <br/><br/>
    Some personal information included in this category may overlap with other categories.
</td>
<td class='center'>X</td>
</tr>
<tr>
<td>C. Protected classification characteristics under California or federal law.</td>
<td>Age (40 years or older), race, color, ancestry, national origin, citizenship, religion or creed, marital status, medical condition, physical or mental disability, sex (including gender, gender identity, gender expression, pregnancy or childbirth and related medical conditions), sexual orientation, veteran or military status, genetic information (including familial genetic information).</td>
<td></td>
</tr>
<tr>
<td>D. Commercial information.</td>
<td>Records of personal property, products or services purchased, obtained, or considered, or other purchasing or consuming histories or tendencies.</td>
<td></td>
</tr>
<tr>
<td>E. Biometric information.</td>
<td>Genetic, physiological, behavioral, and biological characteristics, or activity patterns used to extract a template or other identifier or identifying information, such as, fingerprints, faceprints, and voiceprints, iris or retina scans, keystroke, gait, or other physical patterns, and sleep, health, or exercise data.</td>
<td></td>
</tr>
<tr>
<td>F. Internet or other similar network activity.</td>
<td>Browsing history, search history, information on a consumer's interaction with a website, application, or advertisement.</td>
<td class='center'>X</td>
</tr>
<tr>
<td>G. Geolocation data.</td>
<td>Physical location or movements.</td>
<td></td>
</tr>
<tr>
<td>H. Sensory data.</td>
<td>Audio, electronic, visual, thermal, olfactory, or similar information.</td>
<td class='center'>X</td>
</tr>
<tr>
<td>I. Professional or employment-related information.</td>
<td>Current or past job history or performance evaluations.</td>
<td></td>
</tr>
<tr>
<td>J. Non-public education information (per the Family Educational Rights and Privacy Act (20 U.S.C. Section 1232g, 34 C.F.R. Part 99)).</td>
<td>Education records directly related to a student maintained by an educational institution or party acting on its behalf, such as grades, transcripts, class lists, student schedules, student identification codes, student financial information, or student disciplinary records.</td>
<td></td>
</tr>
<tr>
<td>K. Inferences drawn from other personal information.</td>
<td>Profile reflecting a person's preferences, characteristics, psychological trends, predispositions, behavior, attitudes, intelligence, abilities, and aptitudes.</td>
<td></td>
</tr>
</tbody>
</table>

<p>We obtain the categories of personal information listed above from the following categories of sources:</p>

<ul>
<li>Directly from you. For example, from forms you complete or your login to our website (“Site”).</li>
<li>Indirectly from you. For example, from observing your actions on our Site.</li>
</ul>

<h4>Use of Personal Information</h4>

<p>We may use, or disclose the personal information we collect for one or more of the following purposes:</p>

<ul>
<li>To fulfill or meet the reason you provided the information. For example, if you share your name and contact information to ask a question about our products or services, we will use that personal information to respond to your inquiry.</li>
<li>To provide, support, personalize, and develop our Website, products, and services.</li>
<li>To create, maintain, customize, and secure your account with us.</li>
<li>To provide you with support and to respond to your inquiries, including to investigate and address your concerns and monitor and improve our responses.</li>
<li>To help maintain the safety, security, and integrity of our Website, products and services, databases and other technology assets, and business.</li>
<li>For testing, research, analysis, and product development, including to develop and improve our Website, products, and services.</li>
<li>To respond to law enforcement requests and as required by applicable law, court order, or governmental regulations.</li>
<li>As described to you when collecting your personal information or as otherwise set forth in the CCPA.</li>
<li>To evaluate or conduct a merger, divestiture, restructuring, reorganization, dissolution, or other sale or transfer of some or all of our assets, whether as a going concern or as part of bankruptcy, liquidation, or similar proceeding, in which personal information held by us  about our consumers is among the assets transferred.</li>
</ul>

<p>We will not collect additional categories of personal information or use the personal information we collected for materially different, unrelated, or incompatible purposes without providing you notice.</p>

<h4>Sharing Personal Information</h4>

<p>We may disclose your personal information to a third party for a business purpose. When we disclose personal information for a business purpose, we enter a contract that describes the purpose and requires the recipient to both keep that personal information confidential and not use it for any purpose except performing the contract.</p>

<h4>Disclosures of Personal Information for a Business Purpose</h4>

<p>In the preceding twelve (12) months, ZENDENIX has disclosed the following categories of personal information for a business purpose:</p>

<ul>
<li>Category A: Identifiers.</li>
<li>Category B: California Customer Records personal information categories.</li>
<li>Category F: Internet or other similar network activity.</li>
</ul>

<p>We disclose your personal information for a business purpose to the following categories of third parties:</p>

<ul>
<li>Service providers.</li>
<li>Software providers.</li>
</ul>

<h4>Sales of Personal Information</h4>

<p>In the preceding twelve (12) months, ZENDENIX has not sold personal information. We do not, and will not, without prior notice to you, sell your personal information to any third party.</p>

<h4>Your Rights and Choices</h4>

<p>The CCPA provides consumers (California residents) with specific rights regarding their personal information. This section describes your CCPA rights and explains how to exercise those rights.</p>

<h4>Access to Specific Information and Data Portability Rights</h4>

<p>You have the right to request that we disclose certain information to you about our collection and use of your personal information over the past twelve (12) months. Once we receive and confirm your verifiable consumer request (see Exercising Access, Data Portability, and Deletion), we will disclose to you:</p>

<ul>
<li>The categories of personal information we collected about you.</li>
<li>The categories of sources for the personal information we collected about you.</li>
<li>Our business or commercial purpose for collecting that personal information.</li>
<li>The categories of third parties with whom we share that personal information.</li>
<li>The specific pieces of personal information we collected about you (also called a data portability request).</li>
<li>If we disclosed your personal information for a business purpose, a list of disclosures for a business purpose, identifying the personal information categories that each category of recipient obtained.</li>
</ul>

<h4>Deletion Request Rights</h4>

<p>You have the right to request that we delete any of your personal information that we collected from you and retained, subject to certain exceptions. Once we receive and confirm your verifiable consumer request (see Exercising Access, Data Portability, and Deletion), we will delete (and direct our service providers to delete) your personal information from our records, unless an exception applies.</p>

<p>We may deny your deletion request if retaining the information is necessary for us or our service provider(s) to:</p>

<ol>
<li>Complete the transaction for which we collected the personal information, provide a good or service that you requested, take actions reasonably anticipated within the context of our ongoing business relationship with you, fulfill the terms of a written warranty or product recall conducted in accordance with federal law, or otherwise perform our contract with you.</li>
<li>Detect security incidents, protect against malicious, deceptive, fraudulent, or illegal activity, or prosecute those responsible for such activities.</li>
<li>Debug products to identify and repair errors that impair existing intended functionality.</li>
<li>Exercise free speech, ensure the right of another consumer to exercise their free speech rights, or exercise another right provided for by law.</li>
<li>Comply with the California Electronic Communications Privacy Act (Cal. Penal Code § 1546 et. seq.).</li>
<li>Engage in public or peer-reviewed scientific, historical, or statistical research in the public interest that adheres to all other applicable ethics and privacy laws, when the information's deletion may likely render impossible or seriously impair the research's achievement, if you previously provided informed consent.</li>
<li>Enable solely internal uses that are reasonably aligned with consumer expectations based on your relationship with us.</li>
<li>Comply with a legal obligation.</li>
<li>Make other internal and lawful uses of that information that are compatible with the context in which you provided it.</li>
</ol>

<h4>Exercising Access, Data Portability, and Deletion Rights</h4>

<p>To exercise the access, data portability, and deletion rights described above, please submit a verifiable consumer request to us by either:</p>

<ul>
<li>Calling us at <a href='tel:555-555-0101'>555-555-0101</a></li>
<li>Emailing us at <a href='mailto:support@brightfield.example'>support@brightfield.example</a></li>
</ul>

<p>Only you, or someone legally authorized to act on your behalf, may make a verifiable consumer request related to your personal information. You may also make a verifiable consumer request on behalf of your minor child.</p>

<p>You may only make a verifiable consumer request for access or data portability twice within a 12-month period. The verifiable consumer request must:</p>

<ul>
<li>
    Provide sufficient information that allows us to reasonably verify you are the person about whom we collected personal information or an authorized representative, which may include:
    <ul>
        <li>First and Last Name</li>
        <li>ZENDENIX Login (User Name)</li>
        <li>Member ID</li>
    </ul>
</li>
<li>Describe your request with sufficient detail that allows us to properly understand, evaluate, and respond to it.</li>
</ul>

<p>We cannot respond to your request or provide you with personal information if we cannot verify your identity or authority to make the request and confirm the personal information relates to you.</p>

<p>Making a verifiable consumer request does not require you to create an account with us. However, we do consider requests made through your password protected account sufficiently verified when the request relates to personal information associated with that specific account.</p>

<p>We will only use personal information provided in a verifiable consumer request to verify the requestor's identity or authority to make the request.</p>

<h4>Response Timing and Format</h4>

<p>We endeavor to respond to a verifiable consumer request within forty-five (45) days of its receipt. If we require more time (up to 90 days), we will inform you of the reason and extension period in writing.</p>

<p>If you have an account with us, we will deliver our written response to that account. If you do not have an account with us, we will deliver our written response by mail or electronically, at your option.</p>

<p>Any disclosures we provide will only cover the 12-month period preceding the verifiable consumer request's receipt. The response we provide will also explain the reasons we cannot comply with a request, if applicable. For data portability requests, we will select a format to provide your personal information that is readily usable and should allow you to transmit the information from one entity to another entity without hindrance, specifically, encrypted through email, or by mail.</p>

<p>We do not charge a fee to process or respond to your verifiable consumer request unless it is excessive, repetitive, or manifestly unfounded. If we determine that the request warrants a fee, we will tell you why we made that decision and provide you with a cost estimate before completing your request.</p>

<h4>Personal Information Sales Opt-Out and Opt-In Rights</h4>

<p>We do not sell your personal information. However, if you access a third party’s website via our Website, your identification information may be transmitted to the third party to utilize the third party service. By accessing any such link, you consent to the transmission of your identification information to the third party, you agree to review the third party’s privacy policy and terms of use, and you release ZENDENIX from all liability in connection with such sharing and the third party’s use of that personal information.</p>

<h4>Non-Discrimination</h4>

<p>We will not discriminate against you for exercising any of your CCPA rights. Unless permitted by the CCPA, we will not:</p>

<ul>
<li>Deny you goods or services.</li>
<li>Provide you a different level or quality of goods or services.</li>
<li>Suggest that you may receive a different price or rate for goods or services or a different level or quality of goods or services.</li>
</ul>

<h4>Changes to Our Privacy Notice</h4>

<p>We reserve the right to amend this Notice at our discretion and at any time. When we make changes to this Notice, we will post the updated Notice on the Website and update the Notice's effective date. <b>Your continued use of our Site following the posting of changes constitutes your acceptance of such changes.</b></p>

<h4>Contact Information</h4>

<p>If you have any questions or comments about this Notice, the ways in which ZENDENIX collects and uses your information described here and in the <a href='https://www.brightfield.example/privacy-policy'>Privacy Policy</a>, your choices and rights regarding such use, or wish to exercise your rights under California law, please do not hesitate to contact us at:</p>

<p>
<b>Phone:</b> <a href='tel:555-555-0101'>555-555-0101</a><br/>
<b>Email:</b> <a href='mailto:support@brightfield.example'>support@brightfield.example</a><br/>
<b>Postal Address:</b><br/>
Brightfield Data, LLC<br/>
100 Example St.<br/>
Springfield, IL 62701
</p>";
                        break;
                }

                // The HTML is encoded as UTF-8 bytes and then as base64, and loaded with a base64
                // encoding argument. This way the curly quotes and other non-ASCII characters
                // survive intact, and characters such as '#' and '%' in the style rules need no
                // percent-escaping, which WebView.LoadData requires for data that is not
                // base64-encoded.
                webView.LoadData(Convert.ToBase64String(Encoding.UTF8.GetBytes(html)), "text/html; charset=utf-8", "base64");

                // The analytics service is resolved on each tab change rather than cached in a
                // field.
                var analytics = ServiceLocator.Get<IAnalyticsService>();
                // One event is recorded per callback run, with the action text shown and a Title
                // attribute holding the enum name of the tab type, for example
                // SettingsPrivacyPolicy. Switching back and forth therefore logs every visit, not
                // just the first.
                analytics.Event(new AnalyticsEvent { Action = "Info Viewed", Attributes = new Dictionary<string, string> { { "Title", tabType.ToString() } } }, true);
            }, true);

            // All three tabs pass the same legalWebView as their ContainerView. Their content
            // therefore comes entirely from the callback reloading that one WebView, not from
            // separate views being shown and hidden.
            tabManager.AddTab(new Tab { Type = TabType.SettingsTermsOfUse, ButtonView = view.FindViewById<Button>(Resource.Id.legalTermsButton), ContainerView = view.FindViewById<View>(Resource.Id.legalWebView) });
            tabManager.AddTab(new Tab { Type = TabType.SettingsPrivacyPolicy, ButtonView = view.FindViewById<Button>(Resource.Id.legalPrivacyButton), ContainerView = view.FindViewById<View>(Resource.Id.legalWebView) });
            tabManager.AddTab(new Tab { Type = TabType.SettingsCaPrivacy, ButtonView = view.FindViewById<Button>(Resource.Id.legalCaPolicyButton), ContainerView = view.FindViewById<View>(Resource.Id.legalWebView) });

            // Selects index 0, the Terms of Use tab, so the screen starts on that page unless
            // Populate later picks another one.
            tabManager.UpdateVisibleTab(0);
        }

        /// <summary>
        /// Because this method hides the base Dispose with new instead of overriding it, it runs
        /// only when called through a LegalViewBuilder reference. A call through the base type or
        /// an interface implemented by the base runs only the base cleanup.
        /// </summary>
        public new void Dispose()
        {
            // The null check lets Dispose run before Create without throwing. Destroy releases the
            // WebView's internal resources, after which it must not be used again.
            if (webView != null)
                webView.Destroy();

            // Runs the base class's own cleanup after the WebView is destroyed.
            base.Dispose();
        }
    }
}
