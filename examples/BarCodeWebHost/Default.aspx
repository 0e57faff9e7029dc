<%@ Page Language="C#" %>
<%@ Register TagPrefix="gc" Namespace="GrapeCity.BarCode" Assembly="GrapeCityBarCode" %>
<%-- The example's page: the host serves it at / next to the library's _BarCode.aspx, which draws the control's image. --%>
<html>
<head><title>BarCodeWeb</title></head>
<body>
<gc:BarCodeWeb runat="server" Type="Code128" Value="EMML-2026" />
</body>
</html>
