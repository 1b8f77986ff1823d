namespace DorraRo.Properties {
    /// <summary>
    ///   Lớp ràng buộc có kiểu mạnh, dùng để tra cứu các chuỗi đã được bản địa hóa, v.v...
    /// </summary>
    // Lớp này được chính Công cụ Lớp StronglyTypedResourceBuilder
    // tạo ra thông qua một công cụ như ResGen hoặc Visual Studio.
    // Để thêm hoặc loại bỏ một thành viên, hãy chỉnh sửa tệp .ResX và sau đó chạy lại ResGen
    // với tùy chọn /str hoặc xây dựng lại dự án VS của bạn.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Trả về thể hiện ResourceManager được cache bởi lớp này.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DorraRo.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Ghi đè thuộc tính CurrentUICulture của luồng hiện hành cho tất cả
        ///   các tra cứu tài nguyên bằng cách sử dụng lớp ràng buộc có kiểu mạnh này.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AccountList {
            get {
                return ResourceManager.GetString("AccountList", resourceCulture);
            }
        }
        
        internal static string AccountTable {
            get {
                return ResourceManager.GetString("AccountTable", resourceCulture);
            }
        }
        
        internal static string ActivePage {
            get {
                return ResourceManager.GetString("ActivePage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap attach {
            get {
                object obj = ResourceManager.GetObject("attach", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string BulkEmail {
            get {
                return ResourceManager.GetString("BulkEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap buttonExpand_BackgroundImage {
            get {
                object obj = ResourceManager.GetObject("buttonExpand_BackgroundImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ButtonRefresh {
            get {
                return ResourceManager.GetString("ButtonRefresh", resourceCulture);
            }
        }
        
        internal static string ChangeAccount {
            get {
                return ResourceManager.GetString("ChangeAccount", resourceCulture);
            }
        }
        
        internal static string CheckBoxCheckAll {
            get {
                return ResourceManager.GetString("CheckBoxCheckAll", resourceCulture);
            }
        }
        
        internal static string CheckBoxTest {
            get {
                return ResourceManager.GetString("CheckBoxTest", resourceCulture);
            }
        }
        
        internal static string ContactLeadTable {
            get {
                return ResourceManager.GetString("ContactLeadTable", resourceCulture);
            }
        }
        
        internal static string CreateActivity {
            get {
                return ResourceManager.GetString("CreateActivity", resourceCulture);
            }
        }
        
        internal static string CreateActivityPage {
            get {
                return ResourceManager.GetString("CreateActivityPage", resourceCulture);
            }
        }
        
        internal static string CreateContact {
            get {
                return ResourceManager.GetString("CreateContact", resourceCulture);
            }
        }
        
        internal static string CreateContactFile {
            get {
                return ResourceManager.GetString("CreateContactFile", resourceCulture);
            }
        }
        
        internal static string CreateEventItem {
            get {
                return ResourceManager.GetString("CreateEventItem", resourceCulture);
            }
        }
        
        internal static string CreateEventItemFile {
            get {
                return ResourceManager.GetString("CreateEventItemFile", resourceCulture);
            }
        }
        
        internal static string CreateLead {
            get {
                return ResourceManager.GetString("CreateLead", resourceCulture);
            }
        }
        
        internal static string CreateLeadFile {
            get {
                return ResourceManager.GetString("CreateLeadFile", resourceCulture);
            }
        }
        
        internal static string CreateTask {
            get {
                return ResourceManager.GetString("CreateTask", resourceCulture);
            }
        }
        
        internal static string CreateTaskforLeadContact {
            get {
                return ResourceManager.GetString("CreateTaskforLeadContact", resourceCulture);
            }
        }
        
        internal static string CustomStrMainRow {
            get {
                return ResourceManager.GetString("CustomStrMainRow", resourceCulture);
            }
        }
        
        internal static string dataTable {
            get {
                return ResourceManager.GetString("dataTable", resourceCulture);
            }
        }
        
        internal static string DeleteEmail {
            get {
                return ResourceManager.GetString("DeleteEmail", resourceCulture);
            }
        }
        
        internal static string DeleteTemplate {
            get {
                return ResourceManager.GetString("DeleteTemplate", resourceCulture);
            }
        }
        
        internal static string DeleteWithIcon {
            get {
                return ResourceManager.GetString("DeleteWithIcon", resourceCulture);
            }
        }
        
        internal static string DisableDeleteTemplate {
            get {
                return ResourceManager.GetString("DisableDeleteTemplate", resourceCulture);
            }
        }
        
        internal static string DisableEditTemplate {
            get {
                return ResourceManager.GetString("DisableEditTemplate", resourceCulture);
            }
        }
        
        internal static string DisableEmail {
            get {
                return ResourceManager.GetString("DisableEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap disableicon {
            get {
                object obj = ResourceManager.GetObject("disableicon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string dropdownButton {
            get {
                return ResourceManager.GetString("dropdownButton", resourceCulture);
            }
        }
        
        internal static string EdidTemplate {
            get {
                return ResourceManager.GetString("EdidTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap email_track {
            get {
                object obj = ResourceManager.GetObject("email_track", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string EmailIcon {
            get {
                return ResourceManager.GetString("EmailIcon", resourceCulture);
            }
        }
        
        internal static string EmailIconForAcc {
            get {
                return ResourceManager.GetString("EmailIconForAcc", resourceCulture);
            }
        }
        
        internal static string EmailIconIsLogged {
            get {
                return ResourceManager.GetString("EmailIconIsLogged", resourceCulture);
            }
        }
        
        internal static string EmailIsLogedToSF {
            get {
                return ResourceManager.GetString("EmailIsLogedToSF", resourceCulture);
            }
        }
        
        internal static string EmailRequest {
            get {
                return ResourceManager.GetString("EmailRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap ErrorIcon {
            get {
                object obj = ResourceManager.GetObject("ErrorIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ExportTracking {
            get {
                return ResourceManager.GetString("ExportTracking", resourceCulture);
            }
        }
        
        internal static string Forgotpassword {
            get {
                return ResourceManager.GetString("Forgotpassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap GreenCheck {
            get {
                object obj = ResourceManager.GetObject("GreenCheck", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap Head {
            get {
                object obj = ResourceManager.GetObject("Head", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ImageURL {
            get {
                return ResourceManager.GetString("ImageURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap information_icon {
            get {
                object obj = ResourceManager.GetObject("information_icon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string LeadContactList {
            get {
                return ResourceManager.GetString("LeadContactList", resourceCulture);
            }
        }
        
        internal static string LeadOrContacLocation {
            get {
                return ResourceManager.GetString("LeadOrContacLocation", resourceCulture);
            }
        }
        
        internal static string LeadOrContactDetail {
            get {
                return ResourceManager.GetString("LeadOrContactDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap Loading {
            get {
                object obj = ResourceManager.GetObject("Loading", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string LogEmailToSF {
            get {
                return ResourceManager.GetString("LogEmailToSF", resourceCulture);
            }
        }
        
        internal static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap Logs {
            get {
                object obj = ResourceManager.GetObject("Logs", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap minimizeImg {
            get {
                object obj = ResourceManager.GetObject("minimizeImg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap Missing {
            get {
                object obj = ResourceManager.GetObject("Missing", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string NewEmailButton {
            get {
                return ResourceManager.GetString("NewEmailButton", resourceCulture);
            }
        }
        
        internal static string NewEventView {
            get {
                return ResourceManager.GetString("NewEventView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap newLogo {
            get {
                object obj = ResourceManager.GetObject("newLogo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap newMinimizeBtn {
            get {
                object obj = ResourceManager.GetObject("newMinimizeBtn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string NewTaskView {
            get {
                return ResourceManager.GetString("NewTaskView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap newVerticalLogo {
            get {
                object obj = ResourceManager.GetObject("newVerticalLogo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string NextDisable {
            get {
                return ResourceManager.GetString("NextDisable", resourceCulture);
            }
        }
        
        internal static string NextEnable {
            get {
                return ResourceManager.GetString("NextEnable", resourceCulture);
            }
        }
        
        internal static string Paging {
            get {
                return ResourceManager.GetString("Paging", resourceCulture);
            }
        }
        
        internal static string PagingEnd {
            get {
                return ResourceManager.GetString("PagingEnd", resourceCulture);
            }
        }
        
        internal static string PagingMain {
            get {
                return ResourceManager.GetString("PagingMain", resourceCulture);
            }
        }
        
        internal static string PreviewWindow {
            get {
                return ResourceManager.GetString("PreviewWindow", resourceCulture);
            }
        }
        
        internal static string PreviousDisable {
            get {
                return ResourceManager.GetString("PreviousDisable", resourceCulture);
            }
        }
        
        internal static string PreviousEnable {
            get {
                return ResourceManager.GetString("PreviousEnable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap refresh {
            get {
                object obj = ResourceManager.GetObject("refresh", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Register {
            get {
                return ResourceManager.GetString("Register", resourceCulture);
            }
        }
        
        internal static string SalesForceButton {
            get {
                return ResourceManager.GetString("SalesForceButton", resourceCulture);
            }
        }
        
        internal static string SelectAccount {
            get {
                return ResourceManager.GetString("SelectAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tra cứu một đối tượng kiểu byte[] được bản địa hóa.
        /// </summary>
        internal static byte[] Settings {
            get {
                object obj = ResourceManager.GetObject("Settings", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string Sidebar {
            get {
                return ResourceManager.GetString("Sidebar", resourceCulture);
            }
        }
        
        internal static string String1 {
            get {
                return ResourceManager.GetString("String1", resourceCulture);
            }
        }
        
        internal static string StringColumnFirst {
            get {
                return ResourceManager.GetString("StringColumnFirst", resourceCulture);
            }
        }
        
        internal static string StringColumnSecond {
            get {
                return ResourceManager.GetString("StringColumnSecond", resourceCulture);
            }
        }
        
        internal static string StrMainRow {
            get {
                return ResourceManager.GetString("StrMainRow", resourceCulture);
            }
        }
        
        internal static string SubTable {
            get {
                return ResourceManager.GetString("SubTable", resourceCulture);
            }
        }
        
        internal static string SucessMessage {
            get {
                return ResourceManager.GetString("SucessMessage", resourceCulture);
            }
        }
        
        internal static string tempData {
            get {
                return ResourceManager.GetString("tempData", resourceCulture);
            }
        }
        
        internal static string Template {
            get {
                return ResourceManager.GetString("Template", resourceCulture);
            }
        }
        
        internal static string TemplateList {
            get {
                return ResourceManager.GetString("TemplateList", resourceCulture);
            }
        }
        
        internal static string TotalViews {
            get {
                return ResourceManager.GetString("TotalViews", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tra cứu một tài nguyên kiểu Bitmap được bản địa hóa.
        /// </summary>
        internal static System.Drawing.Bitmap WelnelorLogoTracking {
            get {
                object obj = ResourceManager.GetObject("WelnelorLogoTracking", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string VerifyCode {
            get {
                return ResourceManager.GetString("VerifyCode", resourceCulture);
            }
        }
        
        internal static string ViewDetail {
            get {
                return ResourceManager.GetString("ViewDetail", resourceCulture);
            }
        }
        
        internal static string ViewEmail {
            get {
                return ResourceManager.GetString("ViewEmail", resourceCulture);
            }
        }
        
        internal static string ViewEmailSpinner {
            get {
                return ResourceManager.GetString("ViewEmailSpinner", resourceCulture);
            }
        }
        
        internal static string ViewTrackingDetail {
            get {
                return ResourceManager.GetString("ViewTrackingDetail", resourceCulture);
            }
        }
    }
}
