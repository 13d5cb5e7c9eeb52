<%@ Page Language="C#" AutoEventWireup="false" Inherits="SyleTo.Installation.WebForm" %>
<%@ Register TagPrefix="SyleTo" Namespace="SyleTo.WebControls" Assembly="SyleTo.WebControls" %>
<!DOCTYPE HTML PUBLIC "-//W3C//DTD HTML 4.01 Transitional//EN">
<html>
<head>
<title>ASP.NET DHTML Menu</title>
<style>
body {font-family:Tahoma,Verdana; font-size:12px; margin:0px;}
.SideBox {width:180px; border:solid 1px #999999;}
.SideTitle {padding:3px; background-color:#DDDDDD;}
</style>
</head>
<body>
<table width="100%" cellspacing="0" cellpadding="4">
<tr><td colspan="2"><SyleTo:ASPNetInclude id="inc_MainMenu" runat="server" /></td></tr>
<tr>
<td valign="top" width="190"><SyleTo:ASPNetInclude id="inc_LeftMenu" runat="server" /></td>
<td valign="top"><SyleTo:ASPNetInclude id="inc_MainData" runat="server" /></td>
</tr>
</table>
</body>
</html>
