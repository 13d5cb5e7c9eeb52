<?xml version="1.0"?>
<!-- The licensed parser: the whole menu tree in one transform. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
<xsl:output method="html" indent="no"/>

<xsl:template match="/">
	<xsl:call-template name="level">
		<xsl:with-param name="parent" select="'0'"/>
		<xsl:with-param name="nodes" select="/*/item|/*/separator"/>
	</xsl:call-template>
	<xsl:for-each select="//item[item]">
		<xsl:call-template name="level">
			<xsl:with-param name="parent" select="string(@id)"/>
			<xsl:with-param name="nodes" select="item|separator"/>
		</xsl:call-template>
	</xsl:for-each>
</xsl:template>

$MainTemplate$
</xsl:stylesheet>
