<!-- Put where MenuDataParser.xsl and MenuDataParserTrial.xsl say $MainTemplate$: the drawing
	of one level of the menu, of its items and of its separators, shared by both. -->
<xsl:template name="level">
	<xsl:param name="parent"/>
	<xsl:param name="nodes"/>
	<xsl:variable name="ID" select="/*/ID"/>
	<div id="{$ID}_{$parent}">
		<xsl:attribute name="class">
			<xsl:value-of select="$ID"/>
			<xsl:choose>
				<xsl:when test="$parent='0'">MainDiv</xsl:when>
				<xsl:otherwise>SubDiv</xsl:otherwise>
			</xsl:choose>
		</xsl:attribute>
		<table class="{$ID}Table" cellspacing="0" cellpadding="0">
			<xsl:choose>
				<!-- The top level of a horizontal menu runs as a row, every other level as a column. -->
				<xsl:when test="$parent='0' and /*/Orientation='Horizontal'">
					<tr><xsl:apply-templates select="$nodes"><xsl:with-param name="parent" select="$parent"/></xsl:apply-templates></tr>
				</xsl:when>
				<xsl:otherwise>
					<xsl:for-each select="$nodes">
						<tr><xsl:apply-templates select="."><xsl:with-param name="parent" select="$parent"/></xsl:apply-templates></tr>
					</xsl:for-each>
				</xsl:otherwise>
			</xsl:choose>
		</table>
	</div>
</xsl:template>

<xsl:template match="item">
	<xsl:param name="parent"/>
	<xsl:variable name="ID" select="/*/ID"/>
	<xsl:variable name="Images" select="/*/ImagesFolderURL"/>
	<td class="{$ID}Item" id="{$ID}i{@id}" nowrap="nowrap"
		onmouseover="dmOver(this,'{$ID}','{$parent}','{@id}')"
		onmouseout="dmOut(this,'{$ID}','{@id}')"
		onclick="dmClick('{$ID}','{@url}','{@target}')">
		<xsl:if test="@icon">
			<img class="{$ID}Icon" src="{$Images}{@icon}" width="{@iconWidth}" height="{@iconHeight}" border="0" align="absmiddle"/>
		</xsl:if>
		<xsl:choose>
			<xsl:when test="@image">
				<img src="{$Images}{@image}" width="{@imageWidth}" height="{@imageHeight}" border="0" alt="{@title}"/>
			</xsl:when>
			<xsl:otherwise><xsl:value-of select="@title"/></xsl:otherwise>
		</xsl:choose>
		<!-- Sub-items are there in the whole tree, arrow="yes" is set on a trial level. -->
		<xsl:if test="item or @arrow='yes'">
			<span class="{$ID}Arrow" id="{$ID}a{@id}"><xsl:value-of select="/*/SubMenuArrow" disable-output-escaping="yes"/></span>
		</xsl:if>
	</td>
</xsl:template>

<xsl:template match="separator">
	<td class="{/*/ID}Separator">
		<xsl:if test="@image">
			<img src="{/*/ImagesFolderURL}{@image}" width="{@imageWidth}" height="{@imageHeight}" border="0"/>
		</xsl:if>
	</td>
</xsl:template>
