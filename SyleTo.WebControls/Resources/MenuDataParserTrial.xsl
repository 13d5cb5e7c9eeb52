<?xml version="1.0"?>
<!-- The trial parser: one level a transform, the top level when ParentID is 0, else the
	submenu of that item. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" indent="no"/>

<xsl:template match="/">
	<xsl:call-template name="level">
		<xsl:with-param name="parent" select="string(/*/ParentID)"/>
		<xsl:with-param name="nodes" select="/*/item|/*/separator"/>
	</xsl:call-template>
</xsl:template>

$MainTemplate$
</xsl:stylesheet>
