/*
 * Renders 3D point-line series and 3D bar series through the shared renderer m_rd. For a
 * point-line series, khrrp rebuilds draw data when flagged and then draws the points. On DirectX 9
 * the points go through the effect that khrrq configures. The line and its per-point meshes
 * follow, and the series title text is returned through textItems while its background box is
 * drawn here. khrrr pools draw data from all visible bar series into one list, sorts it on a
 * camera-dependent key and draws bars and value labels in that order. Both paths temporarily tint
 * a shared material's emissive color for highlighting and restore it after drawing.
 */
using System;
using System.Collections.Generic;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using SharpDX;
using Arction.WinForms.Charting.Series3D;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Views.View3D;
using Arction.WinForms.Charting.Shapes;
namespace Arction.WinForms.Charting{public sealed partial class LightningChart{
    ////////////////////////////////////////////////////////////////////////////////////
    // Series3D rendering
    ////////////////////////////////////////////////////////////////////////////////////
    private void khrrp(PointLineSeries3D series,out List<BatchTextDrawItem>textItems, int effectParam1, int effectParam2, int effectParam3){
// textItems is always assigned, and it stays empty when the series is hidden or has no title.
textItems=new List<BatchTextDrawItem>();
if(series.m_bVisible){
// A rebuild also clears the title size, so the title is measured again further down.
if(series.qqfqg){
if(series!=null){
series.ylogk(m_view3D);
}
series.gdmlq();
series.m_title.qqfth=RectangleRD.Empty;
}
    // Set states.
 m_rd.SetTransform(TransformState.View,m_view3D.m_camera.qqfob);
m_rd.SetTransform(TransformState.Projection,m_view3D.m_camera.qqfoe);

    m_rd.SetMaterial(m_view3D.qqfsh);
 m_rd.SetRenderState<ZBufferType>(RenderState.ZBufferType,ZBufferType.Enable);
 m_rd.SetRenderState<Arction.RenderingDefinitions.Cull>(RenderState.CullMode,Arction.RenderingDefinitions.Cull.Counterclockwise);
khrql(false);
if(series.m_bPointsVisible&&series.m_pointStyle!=null){
var is2DShape=series.m_pointStyle.m_shapeType==ShapeType.Shape2D&&series.m_pointStyle.m_shape2D!=null;
    // Points.
 var material=series.m_material.qqfne;
    // Saved so the series material can be put back after the point draw.
    var originalEmissive=material.m_emissiveColor;
    // On DirectX 9 the material reaches the shader through khrrq instead of SetMaterial, so those
    // calls are skipped.
    var isDirectX9=m_rd.GetDirectX()==9;
if(series.IsHighlighted()){
if(series.m_mouseHighlight==Highlight.Blink){
    // Store highlight color.
series.qqfem=true;
                dsuyx++;
var highlightColor=dsuyf;
// The point emissive color moves 50 gradient steps toward the highlight color, and it is put back
// from originalEmissive after the draw.
material.m_emissiveColor=material.m_emissiveColor.CalculateGradient(highlightColor,50);
if(!isDirectX9){
m_rd.SetMaterial(material);
}
}else if(series.m_mouseHighlight==Highlight.Simple){
series.qqfem=true;        // Store highlight color.
var highlightColor=ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient);
material.m_emissiveColor=material.m_emissiveColor.CalculateGradient(highlightColor,50);
if(!isDirectX9){
m_rd.SetMaterial(material);
}
}else{
series.qqfem=false;
var highlightColor=material.m_emissiveColor;
material.m_emissiveColor=material.m_emissiveColor.CalculateGradient(highlightColor,50);
if(!isDirectX9){
m_rd.SetMaterial(material);
}
}
}else{
series.qqfem=false;
// Unhighlighted points get a fully transparent black emissive color.
material.m_emissiveColor=ColorRD.FromArgb(0,0,0,0);
if(!isDirectX9){
// Individually colored, non-compact points use the view's qqfsj material with the series' specular
// color.
if(series.m_bIndividualPointColors&&series.m_pointsType!=PointsType3D.CompactPoints){
m_view3D.qqfsj.m_specularColor=material.m_specularColor;
m_rd.SetMaterial(m_view3D.qqfsj);
}else{
m_rd.SetMaterial(material);
}
}
}
// Flat 2D shapes are drawn with specular off, black ambient and no culling, so they show whichever
// way they face.
if(is2DShape){
m_rd.SetTransform(TransformState.World,m_mtxIdentity);
m_rd.SetRenderState(RenderState.SpecularEnable,false);
m_rd.SetRenderState(RenderState.Ambient,ColorRD.Black.ToArgb());
if(!series.IsHighlighted()){
m_rd.SetMaterial(m_view3D.qqfsh);
}
        // Update Texture Interpolation according to antialiasing setting.
 if(series.m_pointStyle.m_shape2D.m_enumShape==Shape.Bitmap){
if(series.m_pointStyle.m_shape2D.m_bAntialiasing){
 m_rd.SetSamplerState(0,SamplerState.MinFilter,TextureFilter.Linear);
m_rd.SetSamplerState(0,SamplerState.MagFilter,TextureFilter.Linear);
}else{
 m_rd.SetSamplerState(0,SamplerState.MinFilter,TextureFilter.None);
m_rd.SetSamplerState(0,SamplerState.MagFilter,TextureFilter.None);
}
}
 m_rd.SetRenderState<Arction.RenderingDefinitions.Cull>(RenderState.CullMode,Arction.RenderingDefinitions.Cull.None);
}else{
// 3D point shapes are lit, and alpha blending follows qqgge.
m_rd.SetLighting(khrqg(m_view3D),m_view3D.m_camera.qqfod);
m_rd.SetRenderState(RenderState.AlphaBlendEnable,series.qqgge);
m_rd.SetTransform(TransformState.World,m_mtxIdentity);
m_rd.SetRenderState<Arction.RenderingDefinitions.Cull>(RenderState.CullMode,Arction.RenderingDefinitions.Cull.Counterclockwise);
}
m_rd.SetRenderState(RenderState.SpecularEnable,!is2DShape);
    // Apply shader.
 if(isDirectX9){
khrrq(series,effectParam1,effectParam2,effectParam3,material);
    // Draw next techniqu or render pass within effect.
 m_rd.CurrentEffectBegin();
m_rd.CurrentEffectBeginPass(0);
}
// ShaderApproximation is undone with RestoreFromBlendOITRendering after the draw.
// OrderingTriangles re-sorts qqggo using the camera matrix, but only while qqggu is set.
var useOIT=false;
switch(series.m_transparencyRenderMode){
case TransparencyRenderMode.ShaderApproximation:useOIT=true;
break;
case TransparencyRenderMode.OrderingTriangles:if(series.qqggu){
m_rd.Order3DTriangles(series.qqggo,m_view3D.m_camera.qqfod);
}
break;
case TransparencyRenderMode.Unordered:break;
}
khrrn(series);
m_rd.DrawWith3DDrawData(series.qqggo);
if(isDirectX9){
m_rd.CurrentEffectEndPass();
m_rd.CurrentEffectEnd();
 // After the effect ends, the named color value is reset to transparent black.
 m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(eexkz.snhnm(41818),new SharpDX.Mathematics.Interop.RawColor4(0,0,0,0));
}
// The emissive color is restored on both paths. 2D shapes also restore counterclockwise culling,
// and 3D shapes re-enable alpha blending.
if(is2DShape){
material.m_emissiveColor=originalEmissive;
m_rd.SetRenderState<Arction.RenderingDefinitions.Cull>(RenderState.CullMode,Arction.RenderingDefinitions.Cull.Counterclockwise);
}else{
material.m_emissiveColor=originalEmissive;
m_rd.SetRenderState(RenderState.AlphaBlendEnable,true);
}
 // The current effect is cleared so later draws do not use the point effect.
 m_rd.CurrentEffectSet(null);
if(useOIT){
m_rd.RestoreFromBlendOITRendering();
}
}
 if(series.m_bLineVisible&&series.m_lineStyle!=null&&series.qqfwn!=null){
bool highlighted=false;
ColorRD lineColor=series.m_lineStyle.qqfef;
// A series also counts as highlighted when it equals m_view3D.qqfiv.qftdl. Only the Blink and
// Simple modes actually change the color.
if(series==m_view3D.qqfiv.qftdl||series.IsHighlighted()){
if(series.m_mouseHighlight==Highlight.Blink){
dsuyx++;
lineColor=dsuyf;
highlighted=true;
}else if(series.m_mouseHighlight==Highlight.Simple){
lineColor=lineColor.CalculateGradient(ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient),50);
highlighted=true;
}
}

// The original color is kept so the recolored line vertices can be put back after drawing.
ColorRD originalLineColor=series.m_lineStyle.qqfef;
if(highlighted){
m_rd.ChangeVerticeColors3D(series.qqfwn,lineColor);
}
 // Antialiasing is on only for the Normal style. It is turned back on afterwards only when the
 // style is None.
 m_rd.EnableAntiAlias(series.m_lineStyle.m_enumAntiAliasing==LineAntialias.Normal);
 // lineMaterial copies the series material with lineColor as diffuse, and below it serves only to
 // carry each point's diffuse color.
 var lineMaterial=new RenderingEngineBase.Material{m_ambientColor=series.m_material.qqfne.m_ambientColor,m_diffuseColor=lineColor,m_specularColor=series.m_material.qqfne.m_specularColor,m_emissiveColor=series.m_material.qqfne.m_emissiveColor,m_fSpecularPower=series.m_material.qqfne.m_fSpecularPower};
var withShading=series.m_lineStyle.m_enumLineOptimization==LineOptimization.NormalWithShading;
khrsf(withShading);
m_rd.SetMaterial(m_view3D.qqfsh);
bool lineOIT=false;
switch(series.m_transparencyRenderMode){
case TransparencyRenderMode.ShaderApproximation:lineOIT=true;
break;
case TransparencyRenderMode.OrderingTriangles:if(series.qqggu){
m_rd.Order3DTriangles(series.qqfwn,m_view3D.m_camera.qqfod);
}
break;
case TransparencyRenderMode.Unordered:break;
}
// qqggu is cleared after both ordering checks, so triangle reordering happens once per time the
// flag is set.
series.qqggu=false;
khrrn(series);
    // Render line.
 m_rd.DrawWith3DDrawData(series.qqfwn);
// A multi-colored line has its draw data freed instead of recolored, so the per-vertex colors come
// back on rebuild.
if(highlighted){
if(series.m_bMultiColorLine){
series.FreeDrawData();
}else{
m_rd.ChangeVerticeColors3D(series.qqfwn,originalLineColor);
}
}
    // Render points.
 if(series.m_lineStyle.m_enumLineOptimization!=LineOptimization.None&&series.m_lineStyle.m_enumPattern==LinePattern.Solid&&series.qqggn!=null&&series.qqggn.Length!=0){
if(series.m_bMultiColorLine){
for(var index=0;index<series.qqggn.Length;index++){
m_rd.SetTransform(TransformState.World,series.qqggn[index]);
// qqggq maps a copy to its source point. For example, if qqggq[0].Index is 5, copy 0 takes
// m_points[5].Color. For other point types the previous diffuse color carries over.
var pointIndex=series.qqggq[index].Index;
if(highlighted){
lineMaterial.m_diffuseColor=lineColor;
}else if(series.m_pointsType==PointsType3D.Normal){
lineMaterial.m_diffuseColor=ExtensionsClass.xcxbf(series.m_points[pointIndex].Color);
}else if(series.m_pointsType==PointsType3D.CompactPointsColor){
lineMaterial.m_diffuseColor=ColorRD.FromArgb(series.m_pointsCompactColored[pointIndex].Color);
}
m_rd.SetMaterial(m_view3D.qqfsh);
m_rd.ChangeVerticeColors3D(series.qqggl,lineMaterial.m_diffuseColor);
m_rd.DrawMesh(series.qqggl);
}
}else{
// A single-colored line recolors the mesh once, draws every copy and then restores the color.
if(highlighted){
m_rd.ChangeVerticeColors3D(series.qqggl,lineColor);
}
for(var index=0;index<series.qqggn.Length;index++){
m_rd.SetTransform(TransformState.World,series.qqggn[index]);
m_rd.DrawMesh(series.qqggl);
}
if(highlighted){
m_rd.ChangeVerticeColors3D(series.qqggl,originalLineColor);
}
}
}
 if(series.m_lineStyle.m_enumAntiAliasing==LineAntialias.None){
m_rd.EnableAntiAlias(true);
}
if(lineOIT){
m_rd.RestoreFromBlendOITRendering();
}
}
    // Reset stuff.
 m_rd.SetTransform(TransformState.World,m_mtxIdentity);
m_rd.SetRenderState(RenderState.SpecularEnable,false);
m_rd.SetRenderState(RenderState.Ambient,ColorRD.Black.ToArgb());
m_rd.SetMaterial(m_view3D.qqfsh);
    // Render Title.
 if(series.m_title.m_bVisible&&!string.IsNullOrEmpty(series.m_title.m_strTitleText)){
// The title anchor is the world offset projected to screen coordinates and truncated to integers.
var screenPoint=m_view3D.lqesq(new Vector3((float)series.m_title.m_worldOffset.X,(float)series.m_title.m_worldOffset.Y,(float)series.m_title.m_worldOffset.Z),false);
var titlePosition=new PointInt((int)screenPoint.X,(int)screenPoint.Y);
// The text size is measured only when it is empty, which is after a rebuild or on first use.
if(series.m_title.qqfth.IsEmpty){
series.m_title.qqfth=dsvcm(series.m_title.m_strTitleText,series.m_title.qqfeg);
}
var titleItem=new BatchTextDrawItem(series.m_title,series.m_title,series.m_title.m_strTitleText,new Arction.RenderingDefinitions.PointFloat(titlePosition.X,titlePosition.Y),series.m_title.qqfeg,series.m_title.qqfef,Arction.RenderingDefinitions.Alignment.Center,Arction.RenderingDefinitions.Alignment.Center,series.m_title.m_dAngle,ref series.m_title.qqfth);
// Shadow items are added before the title so they come first in the list.
textItems.AddRange(series.m_title.m_shadow.aqajm(titleItem));
textItems.Add(titleItem);

    // Render box behind.
 m_rd.SetRenderState<ZBufferType>(RenderState.ZBufferType,ZBufferType.Enable);
// The box is centered on the title position. For example, position (200,100) and size 80x20 give
// the rectangle (160,90,80,20).
var titleRect=new RectangleRD(titlePosition.X-series.m_title.qqfth.Width/2,titlePosition.Y-series.m_title.qqfth.Height/2,series.m_title.qqfth.Width,series.m_title.qqfth.Height);
khrvm(titleRect,new Arction.RenderingDefinitions.PointFloat(0.5f,0.5f),series.m_title.m_fill,false,RectangleRD.Empty,series.m_title.m_dAngle,series.m_title.m_border.m_style,(float)series.m_title.m_border.m_dWidth,series.m_title.m_border.qqfdz,series.m_title.m_border.qqfea,false);
}
// Lights are disabled at the end of every visible series.
m_rd.DisableLights();
}
}
/// <summary>
/// The point effect is loaded with the three parameters plus 0 only when none is current. Because
/// khrrp clears the current effect after each draw, it is set again on each call.
/// </summary>
internal void khrrq(PointLineSeries3D series, int effectParam1,int effectParam2,int effectParam3,RenderingEngineBase.Material material){
if(!m_rd.CurrentEffectLoaded()){
m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.Point3D,new[]{effectParam1,effectParam2,effectParam3,0}));
}
// Effect values are written only if an effect is current after the load attempt.
if(m_rd.CurrentEffectLoaded()){
bool is2DShape=series.m_pointStyle.m_shapeType==ShapeType.Shape2D&&series.m_pointStyle.m_shape2D!=null;
    // Select technique.
 m_rd.CurrentEffectSetTechnique(eexkz.snhnm(41800));
    // Set view projection matrix.
 m_rd.CurrentEffectSetValue(eexkz.snhnm(41796),m_view3D.m_camera.qqfol);
    // Set inverted view matrix.
 m_rd.CurrentEffectSetValue(eexkz.snhnm(41832),m_view3D.m_camera.qqfod);
    // Assign shader resources.
 if(is2DShape){
// Bitmap shapes, other 2D shapes and 3D shapes each send their own pair of values. Only bitmaps
// bind a texture, and only 3D shapes send the specular color.
if(series.m_pointStyle.m_shape2D.m_enumShape==Shape.Bitmap){
 m_rd.CurrentEffectSetValue(eexkz.snhnm(41828),16);
m_rd.CurrentEffectSetValue(eexkz.snhnm(41616),7);
m_rd.CurrentEffectSetTexture(eexkz.snhnm(41614),series.m_pointStyle.m_shape2D.qqfdx);
}else{
 m_rd.CurrentEffectSetValue(eexkz.snhnm(41828),0);
m_rd.CurrentEffectSetValue(eexkz.snhnm(41616),6);
}
}else{
 m_rd.CurrentEffectSetValue(eexkz.snhnm(41828),0);
m_rd.CurrentEffectSetValue(eexkz.snhnm(41616),0);
m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(eexkz.snhnm(41659),ExtensionsClass.xcxgq(material.m_specularColor));
}
 // The offsets are negative half extents of the view, so a width of 200 gives -100.
 m_rd.CurrentEffectSetValue(eexkz.snhnm(41641),(float)(-m_view3D.m_dimensions.m_dWidth/2));
m_rd.CurrentEffectSetValue(eexkz.snhnm(41646),(float)(-m_view3D.m_dimensions.m_dHeight/2));
m_rd.CurrentEffectSetValue(eexkz.snhnm(41635),(float)(-m_view3D.m_dimensions.m_dDepth/2));
m_rd.CurrentEffectSetValue(eexkz.snhnm(41688),dsvex?1:0);
// These are the reciprocals of the full viewport size. For example, 800x600 gives (0.00125,
// 0.0016667).
m_rd.CurrentEffectSetValue<Vector2>(eexkz.snhnm(41683),new Vector2(1f/dsuza,1f/dsuyz));
if(series.IsHighlighted()){
m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(eexkz.snhnm(41672),ExtensionsClass.xcxgq(material.m_emissiveColor));
}else{
m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(eexkz.snhnm(41672),new SharpDX.Mathematics.Interop.RawColor4(0,0,0,0));
}
// Changes are committed before khrqk runs.
m_rd.CurrentEffectCommitChanges();
khrqk(m_view3D);
}
}
private void khrrr(List<BarSeries3D>barSeriesList){
// Without a view, a recoverable error is reported and nothing is drawn.
if(m_view3D==null){
khrnr(MessageSeverity.RecoverableError,MessageType.NullReference,m_rd,eexkz.snhnm(41670),null,false,null);    // m_view3D is null.
 return;
}
var drawDataList=new List<eexhc>();
        // Update for rendering.
 foreach(BarSeries3D barSeries in barSeriesList){
if(barSeries.m_bVisible){
if(barSeries.qqfqg){
if(barSeries!=null){
barSeries.ylogk(m_view3D);
}
barSeries.nlnjr();
}
    // Amending to draw multiple series bar instances to the same list.
 drawDataList.AddRange(barSeries.qqgfs);
}
}
    // Order series for transparency issues.
 foreach(eexhc drawData in drawDataList){
drawData.xhaas(m_view3D.m_camera.qqfod);
}
// Larger sbvfz sorts first: 5 comes before 2. Equal keys return 0, and List.Sort does not keep
// their order.
Comparison<eexhc>comparison=(first,second)=>{
    // Descending.
 if(first.sbvfz<second.sbvfz){
return 1;
}
if(second.sbvfz<first.sbvfz){
return-1;
}
return 0;
};
 drawDataList.Sort(comparison);
    // Set lights.
 var lights=khrqg(m_view3D);
m_rd.SetLighting(lights,m_view3D.m_camera.qqfod);
    // Update view and projection matrices.
 m_rd.SetTransform(TransformState.View,m_view3D.m_camera.qqfob);
m_rd.SetTransform(TransformState.Projection,m_view3D.m_camera.qqfoe);
    // Enable specular lighting.
 m_rd.SetRenderState(RenderState.SpecularEnable,true);
 m_view3D.lqesi();
    // Set viewport.
 var viewport=m_view3D.qqfiq;
m_rd.SetClipRect(viewport);
foreach(eexhc drawData in drawDataList){
 var barSeries=drawData.sbvga;
    // Set viewport.
 m_rd.SetViewPort(viewport);
    // Set transformation matrix.
 m_rd.SetTransform(TransformState.World,drawData.sbvfu);
 if(drawData.sbvfw!=null){
m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.qqfol);
        // Render filled bars.
 var material=barSeries.m_material.qqfne;
 var originalEmissive=material.m_emissiveColor;
 // When highlighted, the shared series material moves 50 gradient steps toward the highlight color
 // and qqfem is set.
 if(drawData.sbvga.IsHighlighted()){
ColorRD highlightColor;
if(drawData.sbvga.m_mouseHighlight==Highlight.Blink){
    // Store highlight color.
barSeries.qqfem=true;
dsuyx++;
highlightColor=dsuyf;
}else{
    // Store highlight color.
barSeries.qqfem=true;
highlightColor=ExtensionsClass.xcxbf(DefaultColors.SimpleHighlightGradient);
}
material.m_emissiveColor=material.m_emissiveColor.CalculateGradient(highlightColor,50);
}else{
barSeries.qqfem=false;
}
 m_rd.SetMaterial(material);
m_rd.SetRenderState<ZBufferType>(RenderState.ZBufferType,ZBufferType.Enable);
m_rd.SetRenderState(RenderState.SpecularEnable,true);
if(drawData.sbvfw!=null){
m_rd.DrawWith3DDrawData(drawData.sbvfw);
}
 m_rd.SetRenderState(RenderState.SpecularEnable,false);
// The emissive color is restored because the same material serves every item of the series.
material.m_emissiveColor=originalEmissive;
}
 // The label text is written into the series' shared value label style before khrrv draws it at
 // the projected sbvfx.Maximum. Flat shading is switched to Gouraud only for the label.
 if(drawData.sbvfs!=null){

 m_view3D.lqesi();
var labelPosition=m_view3D.lqesq(drawData.sbvfx.Maximum,false);
    // Render labels.
 barSeries.m_valueLabelStyle.m_strTitleText=drawData.sbvfs;
 if(m_view3D.m_bUseFlatShading){
m_rd.SetRenderState<Arction.RenderingDefinitions.ShadeMode>(RenderState.ShadeMode,ExtensionsClass.xcxgr(ShadeMode.Gouraud));
}
    // Set viewport.
 m_rd.SetViewPort(new RectangleRD(0,0,dsuza,dsuyz));
    // Set transformation matrices.
 m_view3D.lqesi();
m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.qqfol);
    // Render labels.
 khrrv(new PointFloat(labelPosition.X,labelPosition.Y),barSeries.m_valueLabelStyle);
    // Restore shading.
 if(m_view3D.m_bUseFlatShading){
m_rd.SetRenderState<Arction.RenderingDefinitions.ShadeMode>(RenderState.ShadeMode,ExtensionsClass.xcxgr(ShadeMode.Flat));
}
    // Restore transforms.
 m_view3D.lqesi();
m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.qqfol);
}
 // A visible sbvft label is drawn with the same setup at the same anchor.
 if(drawData.sbvft!=null&&drawData.sbvft.m_bVisible){
 m_view3D.lqesi();
var labelPosition=m_view3D.lqesq(drawData.sbvfx.Maximum,false);
 if(m_view3D.m_bUseFlatShading){
m_rd.SetRenderState<Arction.RenderingDefinitions.ShadeMode>(RenderState.ShadeMode,ExtensionsClass.xcxgr(ShadeMode.Gouraud));
}
    // Set viewport.
 m_rd.SetViewPort(new RectangleRD(0,0,dsuza,dsuyz));
    // Set transformation matrices.
 m_view3D.lqesi();
m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.qqfol);
    // Render labels.
 khrrv(new PointFloat(labelPosition.X,labelPosition.Y),drawData.sbvft);
    // Restore shading.
 if(m_view3D.m_bUseFlatShading){
m_rd.SetRenderState<Arction.RenderingDefinitions.ShadeMode>(RenderState.ShadeMode,ExtensionsClass.xcxgr(ShadeMode.Flat));
}
    // Restore transforms.
 m_view3D.lqesi();
m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.qqfol);
}
}
 if(m_view3D.m_bUseFlatShading){
m_rd.SetRenderState<Arction.RenderingDefinitions.ShadeMode>(RenderState.ShadeMode,ExtensionsClass.xcxgr(ShadeMode.Gouraud));
}
if(m_view3D.m_bUseFlatShading){
m_rd.SetRenderState<Arction.RenderingDefinitions.ShadeMode>(RenderState.ShadeMode,ExtensionsClass.xcxgr(ShadeMode.Flat));
}
    // Enable ZBuffer writing.
 m_rd.SetRenderState<ZBufferType>(RenderState.ZBufferType,ZBufferType.Enable);
    // Reset transformation matrix.
 m_rd.SetTransform(TransformState.World,m_mtxIdentity);
m_rd.SetRenderState(RenderState.SpecularEnable,false);
m_rd.SetRenderState(RenderState.Ambient,ColorRD.Black.ToArgb());
m_rd.SetMaterial(m_view3D.qqfsh);
    // Disable light.
 m_rd.DisableLights();
}
}
}
