<%@ Page Language="C#" %>
<%-- The image page that BarCodeWeb's <img src="/_BarCode.aspx?..."> points at: put it in the site root, GrapeCityBarCode.dll in bin/. --%>
<script runat="server">
	void Page_Load(object sender, EventArgs e)
	{
		GrapeCity.BarCode.BarCodeWeb.Get(this);
	}
</script>
