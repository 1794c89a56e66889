<%@ Page Language="C#" AutoEventWireup="true" Inherits="Appform.Appform.setlng" %>
<script runat="server">
    // setlng.aspx?lng=en (or cn): keeps the choice in the cookie lng that LngHelper.IsEn reads, then goes back.
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        string lng = Request.QueryString["lng"];
        if (lng == "en" || lng == "cn")
        {
            HttpCookie cookie = new HttpCookie("lng", lng);
            cookie.Path = "/";
            cookie.Expires = DateTime.Now.AddYears(1);
            Response.Cookies.Add(cookie);
            Uri back = Request.UrlReferrer;
            Response.Redirect(back != null && back.Host == Request.Url.Host ? back.PathAndQuery : "Default.aspx");
        }
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>语言 / Language</title></head>
<body>
    <form id="form1" runat="server">
        <p><a href="setlng.aspx?lng=cn">中文</a> | <a href="setlng.aspx?lng=en">English</a></p>
    </form>
</body>
</html>
